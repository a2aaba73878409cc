using System.Collections.Generic;
using Priority_Queue;

/// <summary>
/// Spreads the walking distance from a set of source waypoints over the graph. Each run writes
/// the waypoints' DijkstraRecords under a new key.
/// </summary>
public class DijkstraDistanceCalculator
{
	private static uint counter;

	private readonly SimplePriorityQueue<Waypoint> openQueue = new SimplePriorityQueue<Waypoint>();

	/// <summary>
	/// Called when a new waypoint set is loaded, whose records hold no key yet.
	/// </summary>
	public static void ResetCounter()
	{
		counter = 0;
	}

	/// <summary>
	/// Returns the key of this run. Waypoints farther than maxDistance are left unreached.
	/// </summary>
	public uint PropogateDistanceInflunce(List<Waypoint> sources, float maxDistance)
	{
		uint key = ++counter;
		this.openQueue.Clear();
		for (int i = 0; i < sources.Count; i++)
		{
			Reach(sources[i], 0.0f, key);
		}
		while (this.openQueue.Count > 0)
		{
			Waypoint current = this.openQueue.Dequeue();
			float distance = current.DijkstraRecord.GetDistance(key);
			for (int i = 0; i < current.Connections.Count; i++)
			{
				Connection connection = current.Connections[i];
				float newDistance = distance + connection.GetDistanceCost();
				if (newDistance <= maxDistance)
				{
					Reach(connection.GetEndNode(), newDistance, key);
				}
			}
		}
		return key;
	}

	private void Reach(Waypoint waypoint, float distance, uint key)
	{
		if (distance < waypoint.DijkstraRecord.GetDistance(key))
		{
			waypoint.DijkstraRecord.SetDistance(key, distance);
			if (this.openQueue.Contains(waypoint))
			{
				this.openQueue.UpdatePriority(waypoint, distance);
			}
			else
			{
				this.openQueue.Enqueue(waypoint, distance);
			}
		}
	}
}
