namespace AI
{
    /// <summary>
    /// A planner node of the regressive search. worldStateGoal holds what must still be true and
    /// worldStateCurrent what the actions chosen so far make true; the node's ID is the action
    /// that led to it.
    /// </summary>
    public class AStarNodePlanner : AStarNode
    {
        public WorldState worldStateCurrent;
        public WorldState worldStateGoal;

        /// <summary>
        /// The goal keys whose current property does not satisfy the goal property.
        /// </summary>
        public int CountUnsatisfied()
        {
            int count = 0;
            for (int i = 0; i < (int)PROPERTY_KEY.Count; i++)
            {
                WorldStateProperty goalProperty = worldStateGoal.GetWorldStateProperty(i);
                if (goalProperty == null)
                    continue;

                WorldStateProperty currentProperty = worldStateCurrent.GetWorldStateProperty(i);
                if (currentProperty == null || currentProperty.Compare(goalProperty))
                    count++;
            }
            return count;
        }

        /// <summary>
        /// True when both nodes hold the same current and goal states.
        /// </summary>
        public bool HasSameStates(AStarNodePlanner other)
        {
            return SameState(worldStateCurrent, other.worldStateCurrent) && SameState(worldStateGoal, other.worldStateGoal);
        }

        static bool SameState(WorldState a, WorldState b)
        {
            for (int i = 0; i < (int)PROPERTY_KEY.Count; i++)
            {
                WorldStateProperty propertyA = a.GetWorldStateProperty(i);
                WorldStateProperty propertyB = b.GetWorldStateProperty(i);
                if (propertyA == null || propertyB == null)
                {
                    if (propertyA != propertyB)
                        return false;
                }
                else if (propertyA.Compare(propertyB))
                    return false;
            }
            return true;
        }
    }
}
