using UnityEngine;

/// <summary>
/// One point of a TraversablePath, with the cover data of the waypoint it came from.
/// </summary>
public class PathPoint
{
	public Vector3 position;
	public Vector3 coverNormal;
	public int coverAdjacentID;
	public int cornerType;
	public bool crawlCover;
	// Placed on the fly to step around another actor.
	public bool avoidancePoint;
	// The waypoint this point was made from, if any.
	public Waypoint waypointBase;

	public PathPoint(Vector3 position)
	{
		this.position = position;
	}

	public PathPoint(Vector3 position, int coverAdjacentID, Vector3 coverNormal, int cornerType)
	{
		this.position = position;
		this.coverAdjacentID = coverAdjacentID;
		this.coverNormal = coverNormal;
		this.cornerType = cornerType;
	}

	public PathPoint(Waypoint waypoint)
		: this(waypoint.transform.position, waypoint.CoverAdjacentID, waypoint.GetCoverNormal(), waypoint.GetCornerType())
	{
		this.crawlCover = waypoint.GetIsCrawlCover();
		this.waypointBase = waypoint;
	}

	public bool IsCover
	{
		get { return this.coverAdjacentID != Waypoint.NotCoverID; }
	}

	public bool IsCornerType(int cornerMask)
	{
		return (this.cornerType & cornerMask) != 0;
	}

	/// <summary>
	/// Path points sit at waypoint height, Waypoint.heightAboveFloor over the floor.
	/// </summary>
	public Vector3 GetApproximatePositionOnFloor()
	{
		return this.position - Vector3.up * Waypoint.heightAboveFloor;
	}

	public PathPoint Copy()
	{
		return (PathPoint)MemberwiseClone();
	}
}
