/*
 * Loots a target by running the shared stealing hooks of BaseStealAction, passing true where
 * PickpocketAction passes false. It is valid only while the actor's StealingStatus is not
 * NOT_STEALING. The planner must first bring the actor to the position bound to TargetLooted, and
 * the action then sets TargetLooted true. It may run alongside GotoTarget.
 */
using UnityEngine;

namespace AI
{
	//=========================================

	[UnityEngine.Scripting.Preserve]
	public class LootAction : BaseStealAction
	{
		//-----------------------------------------
		public LootAction() : base()
		{
			id = ActionID.Loot;
			priority = 1f; 
			canInterrupt = false;
		}
		
		//-----------------------------------------
		public override bool IsValid(Actor context)
		{
			// Any stealing status other than NOT_STEALING allows looting.
			return (context.StealingStatus!= EStealingStatus.NOT_STEALING);
		}

		//-----------------------------------------
		public override bool  ValidateContextPreconditions(Actor context, WorldState goal)
		{
			// The base check decides the result; the override only adds a warning when it fails.
			bool  ret = base.ValidateContextPreconditions(context, goal);
			if ( !ret )
				Debug.LogWarning("Attempted to Loot but we have no Inventory!");

			return ret;
		}

		//-----------------------------------------
		public override bool CanDoBoth(Action other)
		{			
			// Only GotoTarget may run alongside looting, so the actor can keep moving while it
			// loots.
			return  other.GetID() == ActionID.GotoTarget;
		}

		//-----------------------------------------
		public override void Initialize()
		{	
			base.Initialize();

			//The key here is that for this preconditions to work they need to be added compatible with the way GotoTarget action 
			//add the same parameters along with the target
			preConditions.SetProperty( PROPERTY_KEY.AtTargetPosition, PROPERTY_TYPE.Variable,  PROPERTY_KEY.TargetLooted);
			effects.SetProperty( PROPERTY_KEY.TargetLooted, PROPERTY_TYPE.Boolean, true );			
		}

		//-----------------------------------------
		public override void Activate(Actor context, WorldState goal)
		{
			// Activate, Execute and Deactivate all forward to the base hooks with the same true
			// flag, keeping every stage in loot mode.
			OnActivate(context, goal, true);
		}

		//-----------------------------------------
		public override void Execute(Actor context, WorldState goal) 
		{
			OnExecute(context, goal, true);
		}

		//-----------------------------------------
		public override void Deactivate(Actor context, WorldState goal)
		{
			OnDeactivate(context, goal, true);
		}
	}
}
