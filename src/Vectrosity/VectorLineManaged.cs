/*
 * Small data types for the Vectrosity namespace. VectorPoints is a VectorLine whose constructors
 * all pass true as the first base argument and forward names, points, colors, material and width
 * unchanged. Vector3Pair holds two points, and CapInfo bundles end-cap settings.
 */
namespace Vectrosity {
using UnityEngine;

/// <summary>
/// Six constructors cover Vector2 and Vector3 points, each with no color, a per-point color array,
/// or one color, matching the VectorLine constructors they call.
/// </summary>
public class VectorPoints : VectorLine
{
    public VectorPoints (string name, Vector2[] points, Material material, float width)
        : base (true, name, points, material, width) {}
    public VectorPoints (string name, Vector2[] points, Color[] colors, Material material, float width)
        : base (true, name, points, colors, material, width) {}
    public VectorPoints (string name, Vector2[] points, Color color, Material material, float width)
        : base (true, name, points, color, material, width) {}
    public VectorPoints (string name, Vector3[] points, Material material, float width)
        : base (true, name, points, material, width) {}
    public VectorPoints (string name, Vector3[] points, Color[] colors, Material material, float width)
        : base (true, name, points, colors, material, width) {}
    public VectorPoints (string name, Vector3[] points, Color color, Material material, float width)
        : base (true, name, points, color, material, width) {}
}

public struct Vector3Pair
{
	public Vector3 p1, p2;

	public Vector3Pair(Vector3 point1, Vector3 point2)
	{
		p1 = point1;
		p2 = point2;
	}
}

/// <summary>
/// Cap type, material, texture and two ratios set together; the fields stay public and writable
/// after construction.
/// </summary>
public class CapInfo
{
	public EndCap capType;
	public Material material;
	public Texture2D texture;
	public float ratio1, ratio2;
	
	public CapInfo (EndCap capType, Material material, Texture2D texture, float ratio1, float ratio2)
	{
		this.capType = capType;
		this.material = material;
		this.texture = texture;
		this.ratio1 = ratio1;
		this.ratio2 = ratio2;
	}
}
}
