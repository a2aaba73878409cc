/*
 * Sends the actor to revive the ally held in the goal's AllyOk property. It requires
 * AtTargetPosition on that ally, begins the revive on activation, asks the actor whether it is
 * finished, and ends it on deactivation.
 */
using System;
using UnityEngine;

namespace AI
{
	[UnityEngine.Scripting.Preserve]
	public class ReviveAction : Action
	{
		public ReviveAction()
		{
			id = ActionID.Revive;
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
			// The precondition ties AtTargetPosition to the AllyOk key, so the actor must first
			// reach the ally.
			preConditions.SetProperty(PROPERTY_KEY.AtTargetPosition, PROPERTY_TYPE.Variable, PROPERTY_KEY.AllyOk);
			effects.SetProperty(PROPERTY_KEY.AllyOk, PROPERTY_TYPE.Variable, PROPERTY_KEY.AllyOk);
		}
		
		public override bool IsComplete(Actor context, WorldState goal)
		{
			bool isComplete;
			WorldStateProperty prop = goal.GetProperty(PROPERTY_KEY.AllyOk);
			
			if (prop != null)
			{
				isComplete = context.IsReviveComplete(prop.contextualData);
			}
			else
			{
				Debug.LogError("No AllyOk property on WorldState given.");
				// A missing AllyOk property is treated as complete, which ends the action instead
				// of leaving it waiting.
				isComplete = true;
			}
			
			return isComplete;
		}
		
		public override void Activate(Actor context, WorldState goal)
		{
			if(context != null)
			{
				WorldStateProperty prop = goal.GetProperty(PROPERTY_KEY.AllyOk);
				// Without an AllyOk property no revive is started.
				if (prop != null) context.BeginRevive(prop.contextualData);
			}
			else
			{
				Debug.LogError("Context actor given is null.");
			}
		}
		
		
		public override void Deactivate (Actor context, WorldState goal)
		{
			if(context != null)
			{
				context.EndRevive();
			}
			else
			{
				Debug.LogError("Context actor given is null.");
			}
		}
	}
}
