/*
 * Clears a blocked path by forcing open a door that has been hacked shut. It builds on
 * BasePathClearAction and is usable only when the goal's PathClear object is a Door with
 * IsHackedShut set. Activate, Execute and Deactivate pass that object to the actor's
 * BeginForceDoor, UpdateForceDoor and EndForceDoor. The action finishes when the base check passes
 * or when the forceDoor animation tag is ending on layer 0.
 */
using UnityEngine;
using UnityEngine.Scripting;

namespace AI
{
	[Preserve]
	public class ForceDoorAction : BasePathClearAction 
	{
		public ForceDoorAction() : base()
		{
			id = ActionID.ForceDoor;
			priority = 1.0f;
			canInterrupt = false;

            baseCost = 0.5f;
            timeCostScaler = 5000.0f;
            distanceCostScaler = 1.0f;
        }

        public override bool ValidateContextPreconditions(Actor context, WorldState goal)
        {
            WorldStateProperty pathPWS = goal.GetProperty(PROPERTY_KEY.PathClear);
            // A missing property, a missing object, or an object without a Door all give null,
            // which makes the action unusable for this goal.
            var door = pathPWS != null ? (pathPWS.contextualData != null ? pathPWS.contextualData.GetComponent<Door>() : null) : null;
            return door != null && door.IsHackedShut;
        }

		public override bool IsComplete(Actor context, WorldState goal)
		{
			bool result = base.IsComplete(context, goal) || context.IsEndingAnimationTag(AnimHashes.forceDoor, 0);
			return result;
		}
		
		public override void Activate(Actor context, WorldState goal)
		{
			base.Activate(context, goal);
			WorldStateProperty pathPWS = goal.GetProperty(PROPERTY_KEY.PathClear);
            if (pathPWS != null)
            {
                context.BeginForceDoor(pathPWS.contextualData);
            }
		}
		
		public override void Execute(Actor context, WorldState goal)
		{
			// Use World State Property of Path Clear
			WorldStateProperty pathPWS = goal.GetProperty(PROPERTY_KEY.PathClear);
            if (pathPWS != null)
			{
				context.UpdateForceDoor(pathPWS.contextualData);
			}
		}
		
		public override void Deactivate(Actor context, WorldState goal)
		{
			WorldStateProperty pathPWS = goal.GetProperty(PROPERTY_KEY.PathClear);
            if (pathPWS != null)
            {
                context.EndForceDoor(pathPWS.contextualData);
            }

			base.Deactivate(context, goal);
		}
	}
}
