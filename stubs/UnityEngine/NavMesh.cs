// Stand-in for UnityEngine.NavMesh: no baked navmesh, so the walkable area is open everywhere: paths are straight and no ray is blocked.
namespace UnityEngine
{
	public static class NavMesh
	{
		public static bool Raycast(Vector3 sourcePosition, Vector3 targetPosition, out NavMeshHit hit, int areaMask)
		{
			hit = new NavMeshHit();
			hit.position = targetPosition;
			hit.distance = Vector3.Distance(sourcePosition, targetPosition);
			return false;
		}

		public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
		{
			path.SetStraight(sourcePosition, targetPosition);
			return true;
		}

		// Every point lies on the open area.
		public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
		{
			hit = new NavMeshHit();
			hit.position = sourcePosition;
			hit.mask = 1; // the built-in Walkable area
			return true;
		}

		// An open area has no edge to find.
		public static bool FindClosestEdge(Vector3 sourcePosition, out NavMeshHit hit, int areaMask)
		{
			hit = new NavMeshHit();
			hit.position = sourcePosition;
			hit.distance = Mathf.Infinity;
			return false;
		}
	}
}
