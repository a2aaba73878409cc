/*
 * Plans and runs confining the actor's captive: the effect marks TargetConfined, the preconditions
 * may first require reaching the confinement cell, and the Actor's confine methods do the work
 * while IsComplete polls them.
 */
using System;
using UnityEngine;
using UnityEngine.Scripting;

namespace AI
{
	[Preserve]
	public class ConfineAction : Action
	{
		public ConfineAction()
		{
			id = ActionID.Confine;		
			priority = 1;
			canInterrupt = false;
		}

		public override bool IsValid(Actor context)
		{
			return true;
		}

		public override void Initialize()
		{
			// The effect is declared as a Variable property whose value is the TargetConfined key,
			// not a fixed value.
			effects.SetProperty(PROPERTY_KEY.TargetConfined, PROPERTY_TYPE.Variable, PROPERTY_KEY.TargetConfined);
		}

		public override void ApplyPreconditions(Actor context, WorldState worldStateGoal)
		{
			base.ApplyPreconditions(context, worldStateGoal);

			ConfinementCell confineCell = context.ConfinedCell;
			// A move to the cell's GameObject is required only when a cell exists and the captive
			// is outside it; otherwise the follow handshake flag is cleared.
			if(confineCell != null && !confineCell.IsActorWithinConfinementCell(context.Captive))
			{
				// At target position
				worldStateGoal.SetProperty(PROPERTY_KEY.AtTargetPosition, PROPERTY_TYPE.Variable, confineCell.gameObject);
			}
			else
			{
				context.NeedsFollowHandshake = false;
			}
		}

		public override bool IsComplete(Actor context, WorldState goal)
		{		
			bool confineComplete = true;
			// Without a TargetConfined property in the goal, the action counts as complete at
			// once.
			WorldStateProperty confineProperty = goal.GetProperty(PROPERTY_KEY.TargetConfined);
			if(confineProperty != null)
			{
				confineComplete = context.TryCompleteConfinement();
			}
			return confineComplete;
		}

		public override void Activate(Actor context, WorldState goal)
		{
			context.AttemptToStartConfining();
		}

		public override void Execute(Actor context, WorldState goal)
		{
			context.UpdateConfine();
		}
			
		public override void Deactivate(Actor context, WorldState goal)
		{
			context.EndConfine();
		}
	}
}
