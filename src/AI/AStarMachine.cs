using System.Collections.Generic;

namespace AI
{
    /// <summary>
    /// The planner's A* search, backwards from a goal's satisfaction properties; the estimate is
    /// the number of unsatisfied keys.
    /// </summary>
    public class AStarMachine
    {
        AStarMapPlanner map;
        AStarStorage storage;

        public AStarMachine(AStarMapPlanner map)
        {
            this.map = map;
            storage = new AStarStorage();
        }

        /// <summary>
        /// The plan for the goal in execution order, each step with the goal state its action
        /// works on; null when no chain of actions reaches the goal.
        /// </summary>
        public List<PlanStep> Plan(Actor actor, Goal goal)
        {
            AStarNodePlanner start = new AStarNodePlanner();
            start.worldStateGoal = new WorldState();
            start.worldStateCurrent = new WorldState();
            goal.ApplySatisfactionProperties(ref start.worldStateGoal);
            AddUnmetKeys(start);
            start.h = start.CountUnsatisfied();

            storage.Reset();
            storage.AddToOpenList(start);

            AStarNodePlanner node;
            while ((node = storage.RemoveCheapestOpenNode()) != null)
            {
                if (node.h == 0)
                    return BuildPlan(node);

                storage.AddToClosedList(node);
                map.SetFlags(node.id, AStarFlags.Closed, AStarFlags.OpenOrClosed);

                int count = map.CountNeighbors(actor, node);
                for (int i = 0; i < count; i++)
                {
                    AStarNodeID id = map.GetNeighbor(actor, node, i, storage);
                    if (map.GetFlags(id) == AStarFlags.NotPassable)
                        continue;

                    AStarNodePlanner child = CreateChild(actor, node, id);
                    if (child == null || storage.FindInClosedList(child) != null)
                        continue;

                    AStarNodePlanner open = storage.FindInOpenList(child);
                    if (open == null)
                    {
                        storage.AddToOpenList(child);
                        map.SetFlags(id, AStarFlags.Open, AStarFlags.OpenOrClosed);
                    }
                    else if (child.g < open.g)
                    {
                        open.id = child.id;
                        open.parent = node;
                        open.g = child.g;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Null when the action would meet nothing that is not already met.
        /// </summary>
        AStarNodePlanner CreateChild(Actor actor, AStarNodePlanner parent, AStarNodeID id)
        {
            Action action = map.GetAction(id);
            if (action == null || !action.ValidateEffects(parent.worldStateCurrent, parent.worldStateGoal))
                return null;

            AStarNodePlanner child = new AStarNodePlanner();
            child.id = id;
            child.parent = parent;
            child.worldStateCurrent = new WorldState(parent.worldStateCurrent);
            child.worldStateGoal = new WorldState(parent.worldStateGoal);

            action.ApplyEffects(child.worldStateCurrent, child.worldStateGoal);
            action.ApplyPreconditions(actor, child.worldStateGoal);
            AddUnmetKeys(child);

            child.g = parent.g + action.GetCost(actor, child.worldStateGoal);
            child.h = child.CountUnsatisfied();
            return child;
        }

        /// <summary>
        /// A goal key with no current property gets an Unset one, which satisfies no goal.
        /// </summary>
        static void AddUnmetKeys(AStarNodePlanner node)
        {
            for (int i = 0; i < (int)PROPERTY_KEY.Count; i++)
            {
                if (node.worldStateGoal.GetWorldStateProperty(i) != null && node.worldStateCurrent.GetWorldStateProperty(i) == null)
                    node.worldStateCurrent.SetProperty((PROPERTY_KEY)i, PROPERTY_TYPE.Unset, false);
            }
        }

        /// <summary>
        /// The deepest node's action runs first, so the chain back to the start is already in
        /// execution order.
        /// </summary>
        List<PlanStep> BuildPlan(AStarNodePlanner node)
        {
            List<PlanStep> plan = new List<PlanStep>();
            for (AStarNodePlanner step = node; step.parent != null; step = (AStarNodePlanner)step.parent)
            {
                PlanStep planStep = new PlanStep();
                planStep.action = map.GetAction(step.id);
                planStep.worldState = step.worldStateGoal;
                plan.Add(planStep);
            }
            return plan;
        }
    }
}
