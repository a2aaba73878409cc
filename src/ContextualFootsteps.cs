/*
 * Finds the floor type under a foot by a short downward raycast against tagged colliders. A static
 * count of enabled tags lets the method skip the raycast and return Marble when none are active.
 */
using UnityEngine;

public class ContextualFootsteps : MonoBehaviour
{
	public const FloorType DefaultFloorType = FloorType.Marble;

	public enum FloorType
	{
		Undefined       = 0,
		Dirt			= 1,
		Wood			= 2,
		Marble			= 3,
		Metal			= 4,
		Carpet			= 5,
		Grass			= 6,
		Mud				= 7,
		Puddle			= 8,
		BrokenGlass		= 9,
		CreakyPlank     = 10,
		Foliage			= 11,
	}

	[SerializeField]
	FloorType floorType;

    public FloorType Type { get { return floorType; } }

   	static int total = 0;

   	void OnEnable() { total++; }
   	void OnDisable() { total--; }

   	public static FloorType GetFloorType(Vector3 footPosition)
   	{
   		if (total <= 0)
   		{
   			return DefaultFloorType;
   		}

        // The ray spans from 0.2 above to 0.4 below the foot: the origin is raised by 0.2 and the
        // ray is 0.6 long.
        Vector3 origin = footPosition + (0.2f * Vector3.up);
        float maxHeight = 0.6f;

        RaycastHit hit;
   		if (Physics.Raycast(origin, Vector3.down, out hit, maxHeight, RepubliqueCollision.FSMaterialLayer))
        {
   			ContextualFootsteps surface = hit.collider.GetComponent<ContextualFootsteps>();
   			if (surface != null)
   			{
   				return surface.Type;
   			}
        }

        // Reached when the ray hits nothing, or when the collider it hits has no
        // ContextualFootsteps component.
        return FloorType.Undefined;
   	}
}
