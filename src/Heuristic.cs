using UnityEngine;

/// <summary>
/// A* estimate: the straight-line distance to the goal.
/// </summary>
public class Heuristic
{
	public Vector3 goal;

	public float Estimate(Waypoint waypoint)
	{
		return Vector3.Distance(waypoint.Position, this.goal);
	}
}
