using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Rounds the turns of a path with Catmull-Rom curves through its points.
/// </summary>
public static class PathSmoother
{
	/// <summary>
	/// Returns a new path with the same points, plus curve points every 'step' of the spline
	/// parameter between them. Segments that start or end at cover stay straight, so cover
	/// positions are walked exactly.
	/// </summary>
	public static List<PathPoint> GetPathWithCatmullRom(List<PathPoint> path, float step)
	{
		if (path == null || path.Count < 3 || step <= 0.0f)
		{
			return path;
		}
		List<PathPoint> smoothed = new List<PathPoint>();
		for (int i = 0; i < path.Count - 1; i++)
		{
			smoothed.Add(path[i]);
			PathPoint a = path[i];
			PathPoint b = path[i + 1];
			if (a.IsCover || a.crawlCover || b.IsCover || b.crawlCover)
			{
				continue;
			}
			Vector3 before = path[Mathf.Max(i - 1, 0)].position;
			Vector3 after = path[Mathf.Min(i + 2, path.Count - 1)].position;
			for (float t = step; t < 1.0f; t += step)
			{
				smoothed.Add(new PathPoint(CatmullRom(before, a.position, b.position, after, t)));
			}
		}
		smoothed.Add(path[path.Count - 1]);
		return smoothed;
	}

	private static Vector3 CatmullRom(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
	{
		float t2 = t * t;
		float t3 = t2 * t;
		return 0.5f * ((2.0f * p1) + (p2 - p0) * t + (2.0f * p0 - 5.0f * p1 + 4.0f * p2 - p3) * t2 + (3.0f * p1 - p0 - 3.0f * p2 + p3) * t3);
	}
}
