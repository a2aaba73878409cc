/*
 * A planner action that holds the actor until a blocked path clears. The goal's PathClear property
 * carries an object as contextual data. That object is handed to the actor at Activate, at every
 * Execute and at Deactivate, so the actor begins, updates and ends its wait. Without that property
 * none of these calls happen.
 */
using UnityEngine;
using UnityEngine.Scripting;

namespace AI {
    [Preserve]
    public class WaitForPathClearanceAction : BasePathClearAction {
        public WaitForPathClearanceAction() : base() {
            id = ActionID.WaitForPathClearance;
            priority = 1f;
            canInterrupt = false;

            // These values feed the base action's cost calculation; time is weighted by 100,
            // distance only by 1.
            baseCost = 50;
            timeCostScaler = 100f;
            distanceCostScaler = 1;
        }

        /// <summary>
        /// Completes as soon as either the base condition holds or the actor reports the wait on
        /// the obstacle's object as finished.
        /// </summary>
        public override bool IsComplete(Actor context, WorldState goal) {
            // End if they've otherwise cleared the space, such as the player moving around
            bool completeBase = base.IsComplete(context, goal);

            // End if the action sequence is otherwise ready to end
            bool isComplete = completeBase || context.IsWaitForPathClearanceComplete(GetObstacle(context).gameObject);

            return isComplete;
        }

        public override void ApplyPreconditions(Actor context, WorldState worldStateGoal) {
            base.ApplyPreconditions(context, worldStateGoal);


        }

        public override void Activate(Actor context, WorldState goal) {
            base.Activate(context, goal);
            // Check if the WorldState is cleared as well
            WorldStateProperty propertyClear = goal.GetProperty(PROPERTY_KEY.PathClear);
            if(propertyClear != null) {
                context.BeginWaitForPathClearance(propertyClear.contextualData);
            }
        }

        public override void Execute(Actor context, WorldState goal) {
            WorldStateProperty propertyClear = goal.GetProperty(PROPERTY_KEY.PathClear);
            if(propertyClear != null) {
                context.UpdateWaitForPathClearance(propertyClear.contextualData);
            }

        }

        public override void Deactivate(Actor context, WorldState goal) {
            WorldStateProperty propertyClear = goal.GetProperty(PROPERTY_KEY.PathClear);
            if(propertyClear != null) {
                context.EndWaitForPathClearance(propertyClear.contextualData);
            }
            // The actor's wait is ended before the base class deactivates.
            base.Deactivate(context, goal);
        }
    } // class
} // namespace
