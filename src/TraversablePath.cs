using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A path an actor walks. Path[0] is the goal and the last entry is the next point to reach, so
/// points are popped from the end and "beginning" means the end of the list.
/// </summary>
public class TraversablePath : ICloneable
{
	private List<PathPoint> path = new List<PathPoint>();
	private List<Door> doors;

	public List<PathPoint> Path
	{
		get { return this.path; }
		set { this.path = value; }
	}

	// Length of the waypoint route the path was made from.
	public float RoughDistance { get; set; }

	public bool CaredAboutCover { get; set; }

	public void SetPath(List<PathPoint> points)
	{
		this.path = points;
	}

	public void SetPath(List<PathPoint> points, float dangerRatio)
	{
		SetPath(points);
	}

	public List<Door> GetDoors()
	{
		return this.doors;
	}

	public void SetDoors(List<Door> doors)
	{
		this.doors = doors;
	}

	public bool Empty()
	{
		return this.path == null || this.path.Count == 0;
	}

	public void Clear()
	{
		if (this.path != null)
		{
			this.path.Clear();
		}
		this.doors = null;
	}

	public int GetNodeCount()
	{
		return this.path != null ? this.path.Count : 0;
	}

	public PathPoint PeekNextPoint()
	{
		return Empty() ? null : this.path[this.path.Count - 1];
	}

	public bool PopNextPathPoint(out PathPoint nextPoint)
	{
		nextPoint = PeekNextPoint();
		if (nextPoint != null)
		{
			this.path.RemoveAt(this.path.Count - 1);
		}
		return nextPoint != null;
	}

	public bool GetGoalPathpoint(out PathPoint goalPoint)
	{
		goalPoint = Empty() ? null : this.path[0];
		return goalPoint != null;
	}

	public bool GetGoalPoint(ref Vector3 goalPosition)
	{
		PathPoint goalPoint;
		if (GetGoalPathpoint(out goalPoint))
		{
			goalPosition = goalPoint.position;
			return true;
		}
		return false;
	}

	/// <summary>
	/// The next point to reach that is cover or crawl cover, or null.
	/// </summary>
	public PathPoint GetNextCoverPoint()
	{
		for (int i = GetNodeCount() - 1; i >= 0; i--)
		{
			if (this.path[i].IsCover || this.path[i].crawlCover)
			{
				return this.path[i];
			}
		}
		return null;
	}

	public void AddPathPointToBegining(PathPoint point)
	{
		this.path.Add(point);
	}

	/// <summary>
	/// A point to step around another actor, reached before the rest of the path.
	/// </summary>
	public void AddDynamicAvoidancePoint(Vector3 position)
	{
		PathPoint point = new PathPoint(position);
		point.avoidancePoint = true;
		this.path.Add(point);
	}

	/// <summary>
	/// Makes the path start at startPosition.
	/// </summary>
	public void FixUpPathStartPoint(Vector3 startPosition)
	{
		this.path.Add(new PathPoint(startPosition));
	}

	/// <summary>
	/// Outside corners on cover are where the actor may peek around when the path ends there.
	/// </summary>
	public void MarkPotentialPeekPoints()
	{
		for (int i = 0; i < GetNodeCount(); i++)
		{
			PathPoint point = this.path[i];
			if (point.IsCover && point.IsCornerType(Waypoint.outsideCornerMask))
			{
				point.cornerType |= CoverDetector.CornerFlags.CAN_PEEK_AROUND;
			}
		}
	}

	/// <summary>
	/// Fills, for each i below numberPredictions, the point (i + 1) * distancePrediction further
	/// along the path from 'from', the heading there, and whether the goal was reached first.
	/// </summary>
	public void GetPredictedPositions(int numberPredictions, float distancePrediction, Vector3 from, Vector3[] forwards, Vector3[] points, bool[] obtainedGoal)
	{
		int next = GetNodeCount() - 1;
		Vector3 position = from;
		Vector3 forward = Vector3.zero;
		float carried = 0.0f;
		for (int i = 0; i < numberPredictions; i++)
		{
			float toWalk = distancePrediction + carried;
			carried = 0.0f;
			while (next >= 0)
			{
				Vector3 segment = this.path[next].position - position;
				float length = segment.magnitude;
				if (length > 0.0f)
				{
					forward = segment / length;
				}
				if (length >= toWalk)
				{
					position += forward * toWalk;
					toWalk = 0.0f;
					break;
				}
				toWalk -= length;
				position = this.path[next].position;
				next--;
			}
			carried = toWalk;
			points[i] = position;
			forwards[i] = forward;
			obtainedGoal[i] = next < 0;
		}
	}

	/// <summary>
	/// Cuts the path before the farthest door on it, so it ends on this side of that door.
	/// </summary>
	public void TrimPathToOutsideFarthestDoor(Actor actor)
	{
		if (this.doors == null || this.doors.Count == 0)
		{
			return;
		}
		// The doors run from the goal back towards the start.
		Door farthestDoor = this.doors[0];
		int crossing = FindSegmentCrossing(farthestDoor);
		if (crossing >= 0)
		{
			TrimTo(crossing);
		}
	}

	/// <summary>
	/// Finds the first door of the set that the path goes through and cuts the path before it.
	/// </summary>
	public bool TrimPathToClosestDoorOnPathInSet(IList<Door> doorSet, out Door door)
	{
		door = null;
		// A door listed on the path but not found on a segment still counts, with nothing cut.
		int closestCrossing = -2;
		if (this.doors != null && doorSet != null)
		{
			for (int i = 0; i < this.doors.Count; i++)
			{
				if (doorSet.Contains(this.doors[i]))
				{
					int crossing = FindSegmentCrossing(this.doors[i]);
					if (crossing > closestCrossing)
					{
						closestCrossing = crossing;
						door = this.doors[i];
					}
				}
			}
		}
		if (door == null)
		{
			return false;
		}
		if (closestCrossing >= 0)
		{
			TrimTo(closestCrossing);
		}
		return true;
	}

	public object Clone()
	{
		TraversablePath clone = (TraversablePath)MemberwiseClone();
		if (this.path != null)
		{
			clone.path = new List<PathPoint>(this.path.Count);
			for (int i = 0; i < this.path.Count; i++)
			{
				clone.path.Add(this.path[i].Copy());
			}
		}
		if (this.doors != null)
		{
			clone.doors = new List<Door>(this.doors);
		}
		return clone;
	}

	/// <summary>
	/// The index i, nearest the start, whose segment from path[i + 1] to path[i] goes through
	/// the door, or -1.
	/// </summary>
	private int FindSegmentCrossing(Door door)
	{
		for (int i = GetNodeCount() - 2; i >= 0; i--)
		{
			if (door.Intersects2D(this.path[i + 1].position, this.path[i].position))
			{
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// Drops path[0..index], and the doors that the rest of the path no longer goes through.
	/// </summary>
	private void TrimTo(int index)
	{
		this.path.RemoveRange(0, index + 1);
		if (this.doors != null)
		{
			this.doors.RemoveAll(d => FindSegmentCrossing(d) < 0);
		}
	}
}
