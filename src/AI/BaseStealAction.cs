/*
 * Holds the logic shared by the loot and pickpocket actions, with a looting flag choosing between
 * them. Each helper reads the target object from the goal and passes it to the actor's begin,
 * update or end stealing call. Completion is read from the actor's StealingStatus. On its own this
 * action is never valid and has an invalid id.
 */
using UnityEngine;
using UnityEngine.Scripting;

namespace AI
{
	[Preserve]
	public class BaseStealAction : Action
	{
		public BaseStealAction()
		{
			id = ActionID.Invalid;
			priority = 1.0f;
			canInterrupt = false;
		}

		public override bool IsValid(Actor context)
		{
			return false;
		}

		public override bool ValidateContextPreconditions(Actor context, WorldState goal)
		{
			bool isValid;
			// The only context precondition is that the actor has an inventory; without one the
			// plan step is rejected and a warning is logged.
			if (context.GetInventory() != null)
			{
				isValid = true;
			}
			else
			{
				isValid = false;
				Debug.LogWarning("Attempted to Loot but we have no Inventory!");
			}

			return isValid;
		}

		public override bool IsComplete(Actor context, WorldState goal)
		{
			return context.StealingStatus == EStealingStatus.COMPLETED_STEALING;
		}

		protected void OnActivate(Actor context, WorldState goal, bool looting)
		{
			// The goal property holding the target depends on the flag: TargetLooted when looting,
			// TargetPickpocketed otherwise.
			PROPERTY_KEY looterKey = looting ? PROPERTY_KEY.TargetLooted : PROPERTY_KEY.TargetPickpocketed;

			WorldStateProperty looter = goal.GetProperty(looterKey);
			// If the goal has no target object, no stealing begins, and IsComplete then rests only
			// on the actor's existing StealingStatus.
			if (looter != null && looter.contextualData != null)
			{
				context.BeginAttemptingToSteal(looter.contextualData, looting);
			}
		}

		protected void OnExecute(Actor context, WorldState goal, bool looting)
		{
			PROPERTY_KEY looterKey = looting ? PROPERTY_KEY.TargetLooted : PROPERTY_KEY.TargetPickpocketed;

			WorldStateProperty looter = goal.GetProperty(looterKey);
			if (looter != null && looter.contextualData != null)
			{
				context.StealUpdate(looter.contextualData, looting);
			}
		}

		protected void OnDeactivate(Actor context, WorldState goal, bool looting)
		{
			// Base deactivation runs first, and StealEnd is called only when the goal still names
			// a target.
			base.Deactivate(context, goal);

			PROPERTY_KEY looterKey = looting ? PROPERTY_KEY.TargetLooted : PROPERTY_KEY.TargetPickpocketed;

			WorldStateProperty looter = goal.GetProperty(looterKey);
			if (looter != null && looter.contextualData != null)
			{
				context.StealEnd(looter.contextualData);
			}
		}
	}
}
