using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Straightens a path by dropping the points that a clear straight line can skip.
/// </summary>
public static class PathRubberbander
{
	/// <summary>
	/// The path runs from the goal (index 0) back to the start (last). From the start on, each
	/// kept point is joined to the farthest later point that a body of the given radius can reach
	/// in a straight line. With keepCover, cover points are never skipped; with useInfluence, a
	/// shortcut may not be more dangerous than the route it replaces.
	/// </summary>
	public static void ApplyRubberbanding(ref List<PathPoint> path, float radius, bool keepCover, bool useInfluence)
	{
		if (path == null || path.Count < 3)
		{
			return;
		}
		List<PathPoint> kept = new List<PathPoint>();
		int anchor = path.Count - 1;
		kept.Add(path[anchor]);
		while (anchor > 0)
		{
			int next = anchor - 1;
			for (int candidate = 0; candidate < anchor - 1; candidate++)
			{
				if (CanSkipTo(path, anchor, candidate, radius, keepCover, useInfluence))
				{
					next = candidate;
					break;
				}
			}
			kept.Add(path[next]);
			anchor = next;
		}
		kept.Reverse();
		path = kept;
	}

	private static bool CanSkipTo(List<PathPoint> path, int from, int to, float radius, bool keepCover, bool useInfluence)
	{
		for (int i = to + 1; i < from; i++)
		{
			if (path[i].avoidancePoint || (keepCover && (path[i].IsCover || path[i].crawlCover)))
			{
				return false;
			}
		}
		Vector3 start = path[from].position;
		Vector3 end = path[to].position;
		Vector3 offset = end - start;
		NavMeshHit navHit;
		RaycastHit hit;
		if (NavMesh.Raycast(start, end, out navHit, RepubliqueNavmesh.AllNavigableLayers)
			|| Physics.SphereCast(start, radius, offset.normalized, out hit, offset.magnitude, RepubliqueCollision.GetActorStraightPathTestLayers(false)))
		{
			return false;
		}
		if (useInfluence)
		{
			float shortcutMax;
			float shortcutAverage;
			InfluenceMap.CalculateInfluenceBetween(start, end, out shortcutMax, out shortcutAverage);
			float routeMax = float.MinValue;
			for (int i = to; i < from; i++)
			{
				float segmentMax;
				float segmentAverage;
				InfluenceMap.CalculateInfluenceBetween(path[i + 1].position, path[i].position, out segmentMax, out segmentAverage);
				routeMax = Mathf.Max(routeMax, segmentMax);
			}
			if (shortcutMax > routeMax)
			{
				return false;
			}
		}
		return true;
	}
}
