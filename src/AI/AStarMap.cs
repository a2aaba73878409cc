namespace AI
{
    /// <summary>
    /// The graph that AStarMachine searches: it lists a node's neighbours by index and keeps
    /// per-node flags.
    /// </summary>
    public abstract class AStarMap
    {
        public abstract int CountNeighbors(Actor aiCharacter, AStarNode aStarNode);

        public abstract AStarNodeID GetNeighbor(Actor aiCharacter, AStarNode aStarNode, int neighborIndex, AStarStorage storage);

        public abstract void SetFlags(AStarNodeID aStarNodeID, AStarFlags flags, AStarFlags mask);

        public abstract AStarFlags GetFlags(AStarNodeID aStarNodeID);
    }
}
