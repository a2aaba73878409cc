/*
 * Gets the actor out of a hiding spot, which produces OutOfHidingSpot. It is valid only while
 * CurrentHidingSpot is set, and it finishes once the actor is no longer using a spot for hiding.
 * Activate, Execute and Deactivate are forwarded to the matching actor methods.
 */
using UnityEngine;
using UnityEngine.Scripting;
using System;

namespace AI
{
	[Preserve]
	public class LeaveHidingSpotAction : Action
	{
		public LeaveHidingSpotAction() : base()
		{
			id = ActionID.LeaveHidingSpot;
			priority = 3.0f;
			canInterrupt = false;
		}

		public override void Initialize()
		{
			base.Initialize();
			effects.SetProperty(PROPERTY_KEY.OutOfHidingSpot, PROPERTY_TYPE.Boolean, true);
		}


		public override bool IsValid(Actor context)
		{
			bool result = context.CurrentHidingSpot != null;
			return result;
		}
		
		public override bool IsComplete(Actor context, WorldState goal)
		{
			bool result = !context.IsInteractingWithHidingSpotForHiding();
			return result;
		}

		public override void Activate(Actor context, WorldState goal)
		{
			context.LeaveHidingSpotAction_Activate();
		}

		public override void Execute(Actor context, WorldState goal)
		{
			context.LeaveHidingSpotAction_Execute();
		}

		public override void Deactivate(Actor context, WorldState goal)
		{
			base.Deactivate(context, goal);
			context.LeaveHidingSpotAction_Deactivate();
		}
	}
}
