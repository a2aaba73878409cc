using Priority_Queue;

/// <summary>
/// The A* open queue: node records by ascending priority, over a binary heap that grows when full.
/// </summary>
public class HeapPriorityQueue<T> where T : AStarPriorityQueueNode, new()
{
	private readonly FastPriorityQueue<T> queue;

	public HeapPriorityQueue(int maxNodes)
	{
		this.queue = new FastPriorityQueue<T>(maxNodes);
	}

	public void Push(NodeRecord record, float priority)
	{
		if (this.queue.Count == this.queue.MaxSize)
		{
			this.queue.Resize(this.queue.MaxSize * 2);
		}
		T node = new T();
		node._obj = record;
		this.queue.Enqueue(node, priority);
	}

	public T First()
	{
		return this.queue.First;
	}

	public void Pop()
	{
		this.queue.Dequeue();
	}

	public int Size()
	{
		return this.queue.Count;
	}

	public void Clear()
	{
		this.queue.Clear();
	}
}
