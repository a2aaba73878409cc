namespace AI
{
    /// <summary>
    /// A search node: the map's node ID, the node it was reached from, the cost so far (g) and
    /// the estimate of the cost left (h).
    /// </summary>
    public class AStarNode
    {
        public AStarNodeID id = AStarNodeID.Invalid;
        public AStarNode parent;
        public float g;
        public float h;

        public float F { get { return g + h; } }
    }
}
