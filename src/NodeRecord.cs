/// <summary>
/// A waypoint's A* bookkeeping. It lives on the waypoint and is valid only while lastUpdated
/// matches the current search's stamp.
/// </summary>
public class NodeRecord
{
	public Waypoint node;
	// The edge this node was reached by; null at the start.
	public Connection connection;
	public float costSoFar;
	public float estimatedTotalCost;
	// Walked edge length so far, without danger weights.
	public float totalDistance;
	// True while the record waits in the open queue.
	public bool open;
	public uint lastUpdated;

	public NodeRecord(Waypoint node)
	{
		this.node = node;
	}
}
