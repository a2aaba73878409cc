/*
 * Sorts waypoints into square cells by their x and z, then answers radius queries by visiting only
 * the cells the radius can touch. CalculateCellGrid must run before the other instance methods,
 * since it creates the cell map, and running it again empties the grid. A waypoint added twice is
 * stored, and found, twice.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Buckets waypoints into square cells on the (x, z) plane for quick lookups near a point.
/// </summary>
public class SpaceManager
{
	private const float cellSize = 4.0f;
	// Points further apart in height than this are on different floors.
	private const float floorHeight = 1.6f;

	private Dictionary<(int, int), List<Waypoint>> cells;

	public static bool ApproxOnSameFloor(Vector3 a, Vector3 b)
	{
		return Mathf.Abs(a.y - b.y) < floorHeight;
	}

	public static bool ApproxAtPosition(Vector3 a, Vector3 b, float xzPlaneMaxDistance)
	{
		return ApproxAtPosition(a, b, xzPlaneMaxDistance, floorHeight);
	}

	public static bool ApproxAtPosition(Vector3 a, Vector3 b, float xzPlaneMaxDistance, float yMaxDistance)
	{
		// Squared distances avoid a square root; height must be strictly under the limit.
		return MathAux.SqrMagnitudeIgnoreY(a, b) <= xzPlaneMaxDistance * xzPlaneMaxDistance && Mathf.Abs(a.y - b.y) < yMaxDistance;
	}

	public void CalculateCellGrid()
	{
		this.cells = new Dictionary<(int, int), List<Waypoint>>();
	}

	public void AddWaypointsToCells(List<Waypoint> waypoints)
	{
		if (waypoints == null)
		{
			return;
		}
		for (int i = 0; i < waypoints.Count; i++)
		{
			(int, int) cell = CellOf(waypoints[i].transform.position);
			List<Waypoint> inCell;
			if (!this.cells.TryGetValue(cell, out inCell))
			{
				inCell = new List<Waypoint>();
				this.cells.Add(cell, inCell);
			}
			inCell.Add(waypoints[i]);
		}
	}

	/// <summary>
	/// The waypoints within radius of position.
	/// </summary>
	public List<Waypoint> GetLocalWaypoints(Vector3 position, float radius)
	{
		List<Waypoint> local = new List<Waypoint>();
		(int x, int z) min = CellOf(position - new Vector3(radius, 0.0f, radius));
		(int x, int z) max = CellOf(position + new Vector3(radius, 0.0f, radius));
		float sqrRadius = radius * radius;
		for (int x = min.x; x <= max.x; x++)
		{
			for (int z = min.z; z <= max.z; z++)
			{
				List<Waypoint> inCell;
				if (this.cells.TryGetValue((x, z), out inCell))
				{
					for (int i = 0; i < inCell.Count; i++)
					{
						// Skips destroyed waypoints. Distance here includes height, unlike the
						// cell lookup.
						if (inCell[i] != null && (inCell[i].transform.position - position).sqrMagnitude <= sqrRadius)
						{
							local.Add(inCell[i]);
						}
					}
				}
			}
		}
		return local;
	}

	private static (int, int) CellOf(Vector3 position)
	{
		// Flooring keeps negative positions in their own cells: x -1 falls in cell -1, not 0.
		return (Mathf.FloorToInt(position.x / cellSize), Mathf.FloorToInt(position.z / cellSize));
	}
}
