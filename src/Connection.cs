using System;
using UnityEngine;

/// <summary>
/// A one-way edge of the waypoint graph, by the waypoints' indices in the influence map.
/// </summary>
[Serializable]
public class Connection
{
	public int fromNodeIndex;
	public int endNodeIndex;

	[SerializeField]
	private Door doorBetween;

	public Door DoorBetween
	{
		get { return this.doorBetween; }
	}

	public Waypoint GetEndNode()
	{
		return InfluenceMap.IndexToWaypointNoValidation(this.endNodeIndex);
	}

	/// <summary>
	/// The length of the edge.
	/// </summary>
	public float GetDistanceCost()
	{
		Waypoint from = InfluenceMap.IndexToWaypointNoValidation(this.fromNodeIndex);
		return Vector3.Distance(from.Position, GetEndNode().Position);
	}

	/// <summary>
	/// Danger per unit walked: the influence at the waypoint the edge leads to.
	/// </summary>
	public float GetInfluenceCost()
	{
		return GetEndNode().GetInfluence();
	}
}
