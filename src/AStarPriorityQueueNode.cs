using Priority_Queue;

/// <summary>
/// An entry of the A* open queue.
/// </summary>
public class AStarPriorityQueueNode : FastPriorityQueueNode
{
	public NodeRecord _obj;
}
