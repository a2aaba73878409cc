using System.Collections.Generic;

namespace AI
{
    /// <summary>
    /// The open and closed lists of a search. Planner nodes are told apart by their states, not
    /// by their IDs, since one action may appear several times in a plan.
    /// </summary>
    public class AStarStorage
    {
        List<AStarNodePlanner> openList = new List<AStarNodePlanner>();
        List<AStarNodePlanner> closedList = new List<AStarNodePlanner>();

        public void Reset()
        {
            openList.Clear();
            closedList.Clear();
        }

        public void AddToOpenList(AStarNodePlanner node)
        {
            openList.Add(node);
        }

        public void AddToClosedList(AStarNodePlanner node)
        {
            closedList.Add(node);
        }

        /// <summary>
        /// Removes and returns the open node with the lowest F; of equal ones, the first added.
        /// Null when the open list is empty.
        /// </summary>
        public AStarNodePlanner RemoveCheapestOpenNode()
        {
            if (openList.Count == 0)
                return null;

            int cheapest = 0;
            for (int i = 1; i < openList.Count; i++)
            {
                if (openList[i].F < openList[cheapest].F)
                    cheapest = i;
            }

            AStarNodePlanner node = openList[cheapest];
            openList.RemoveAt(cheapest);
            return node;
        }

        public AStarNodePlanner FindInOpenList(AStarNodePlanner node)
        {
            return Find(openList, node);
        }

        public AStarNodePlanner FindInClosedList(AStarNodePlanner node)
        {
            return Find(closedList, node);
        }

        static AStarNodePlanner Find(List<AStarNodePlanner> list, AStarNodePlanner node)
        {
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].HasSameStates(node))
                    return list[i];
            }
            return null;
        }
    }
}
