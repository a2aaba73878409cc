using UnityEngine;

/// <summary>
/// The game's navmesh areas and queries over them.
/// </summary>
public static class RepubliqueNavmesh
{
	private const int NotWalkableArea = 1 << 1;
	public const int CoverNavLayers = 1 << 3;
	public const int AllNavigableLayers = ~NotWalkableArea;

	// How far from the navmesh a point may be and still count as on it.
	private const float onNavmeshDistance = 0.5f;
	// A clicked wall is left by this much before looking for the floor below.
	private const float clickOffsetFromWall = 0.3f;
	private const float clickFloorSearchDistance = 3.0f;

	public static bool OnNavmesh(Vector3 position)
	{
		NavMeshHit hit;
		return NavMesh.SamplePosition(position, out hit, onNavmeshDistance, AllNavigableLayers);
	}

	/// <summary>
	/// Squared distance between the two points after each is snapped onto the navmesh within
	/// snapDistance; a point with no navmesh that near is used as it is.
	/// </summary>
	public static float SqrMagnitudeNavmeshSnapped(Vector3 a, Vector3 b, float snapDistance)
	{
		return (Snap(a, snapDistance) - Snap(b, snapDistance)).sqrMagnitude;
	}

	/// <summary>
	/// A click on a wall is moved off it along the surface normal, then onto the navmesh.
	/// </summary>
	public static Vector3 MoveClickedPointToNavMesh(GameObject clickedObject, Vector3 point, Vector3 normal)
	{
		Vector3 flatNormal = MathAux.RemoveYNormalized(normal);
		if (Mathf.Abs(normal.y) < 0.5f)
		{
			point += flatNormal * clickOffsetFromWall;
		}
		NavMeshHit hit;
		if (NavMesh.SamplePosition(point, out hit, clickFloorSearchDistance, AllNavigableLayers))
		{
			return hit.position;
		}
		return point;
	}

	/// <summary>
	/// True when the navmesh blocks the straight line in either direction.
	/// </summary>
	public static bool RaycastBothWays(Vector3 a, Vector3 b, int areaMask)
	{
		NavMeshHit hit;
		return NavMesh.Raycast(a, b, out hit, areaMask) || NavMesh.Raycast(b, a, out hit, areaMask);
	}

	private static Vector3 Snap(Vector3 position, float snapDistance)
	{
		NavMeshHit hit;
		return NavMesh.SamplePosition(position, out hit, snapDistance, AllNavigableLayers) ? hit.position : position;
	}
}
