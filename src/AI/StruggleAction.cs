/*
 * Lets a grappled actor struggle by forwarding activation, each tick and deactivation to the
 * actor's grapple handlers. It registers under ActionID.Defend, produces the Struggle effect, and
 * ends once GrappleInformation becomes null.
 */
using System;
using UnityEngine;

namespace AI
{
	[UnityEngine.Scripting.Preserve]
	public class StruggleAction : Action
	{
		public StruggleAction()
		{
			id = ActionID.Defend;
			priority = 1.0f;
			canInterrupt = false;
		}

		public override bool IsValid(Actor context)
		{
			return true;
		}
		
		public override void Initialize()
		{
			base.Initialize ();
			effects.SetProperty(PROPERTY_KEY.Struggle, PROPERTY_TYPE.Variable, PROPERTY_KEY.Struggle);
		}
		
		public override bool IsComplete(Actor context, WorldState goal)
		{
			bool isComplete;
			// Completion depends only on the grapple ending, not on the goal.
			if(context.GrappleInformation == null)
				isComplete = true;
			else
				isComplete = false;
			
			return isComplete;
		}
		
		public override void Activate(Actor context, WorldState goal)
		{
			context.OnGrappleActivate();
		}
		
		public override void Execute(Actor context, WorldState goal)
		{
			context.GrappleExecute();
		}
		
		public override void Deactivate(Actor context, WorldState goal)
		{ 
			context.OnGrappleDeactivate ();
		}
	}	
}
