/*
 * Holds a fixed number of predicted future positions, facings and waypoints for one influencer in
 * parallel arrays, where Active marks which slots hold a prediction. Producers fill the arrays
 * through the properties, UpdateFutureWaypoints then resolves positions to waypoints, and readers
 * use the active slots or just the farthest one.
 */
using UnityEngine;

public class InfluencePrediction {

	private readonly int length;

	private readonly Vector3[] futureForwards;
	private readonly Vector3[] futureWaypointPositions;
	private readonly Waypoint[] futureWaypoints;
	private readonly bool[] active;

	/// <summary>
	/// Two slots by default.
	/// </summary>
	public InfluencePrediction() : this(2) {
	}

	public InfluencePrediction(int numberOfPredictions) {
		length = numberOfPredictions;
		futureForwards = new Vector3[length];
		futureWaypointPositions = new Vector3[length];
		futureWaypoints = new Waypoint[length];
		active = new bool[length];
	}

	public int Length {
		get {
			return length;
		}
	}

	/// <summary>
	/// Each of these properties returns the internal array itself, so writes through it change the
	/// prediction directly.
	/// </summary>
	public Vector3[] FutureForwards {
		get {
			return futureForwards;
		}
	}

	public Vector3[] FutureWaypointPositions {
		get {
			return futureWaypointPositions;
		}
	}

	public Waypoint[] FutureWaypoints {
		get {
			return futureWaypoints;
		}
	}

	public bool[] Active {
		get {
			return active;
		}
	}

	public void Clear() {
		System.Array.Clear(futureForwards, 0, length);
		System.Array.Clear(futureWaypointPositions, 0, length);
		System.Array.Clear(futureWaypoints, 0, length);
		System.Array.Clear(active, 0, length);
	}

	/// <summary>
	/// A position with no nearby waypoint deactivates its slot, so after this runs every active
	/// slot has a waypoint.
	/// </summary>
	public void UpdateFutureWaypoints() {
		for (int i = 0; i < length; i++) {
			if (active [i]) {
				futureWaypoints [i] = Waypoint.LocateNearWaypoint (futureWaypointPositions [i]);
				if (futureWaypoints [i] == null) {
					active [i] = false;
				}
			}
		}
	}
	
	/// <summary>
	/// Treats higher indices as farther ahead: returns the waypoint of the highest active slot, or
	/// null when no slot is active.
	/// </summary>
	public Waypoint GetFarthestValidPrediction() {
		Waypoint waypoint = null;

		for (int i = active.Length - 1; i > -1; i--) {
			if(active[i]) {
				waypoint = futureWaypoints[i];
				break;
			}
		}

		return waypoint;
	}
}
