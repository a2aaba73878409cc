/*
 * Pickpockets a target through the shared stealing hooks of BaseStealAction, passing false where
 * LootAction passes true. It is valid only while the actor's StealingStatus is not NOT_STEALING,
 * and it needs an inventory, otherwise the base check fails and a warning is logged. The planner
 * first brings the actor to the position bound to TargetPickpocketed, and the action then sets
 * that property true. It may run alongside Pursuit or an Invalid-id action.
 */
using UnityEngine;

namespace AI
{
	//============================================
	[UnityEngine.Scripting.Preserve]
	public class PickpocketAction : BaseStealAction
	{
		//--------------------------------
		public PickpocketAction() : base()
		{
			id = ActionID.Pickpocket;
			priority = 1f; 
			canInterrupt = false;
		}
		
		//--------------------------------
		public override bool IsValid(Actor context)
		{
			// The same stealing-status test as looting; the flag passed to the hooks is what tells
			// the two apart.
			return (context.StealingStatus!= EStealingStatus.NOT_STEALING);
		}

		//-----------------------------------------
		public override bool  ValidateContextPreconditions(Actor context, WorldState goal)
		{
			// The base check decides the result; the override only adds a warning when it fails.
			bool  ret = base.ValidateContextPreconditions(context, goal);
			if ( !ret )
				Debug.LogWarning("Attempted to Pickpocket but we have no Inventory!");

			return ret;
		}

		//--------------------------------
		public override void Initialize()
		{	
			base.Initialize();

			//The key here is that for this preconditions to work they need to be added compatible with the way GotoTarget action 
			//add the same parameters along with the target

			preConditions.SetProperty( PROPERTY_KEY.AtTargetPosition, PROPERTY_TYPE.Variable,  PROPERTY_KEY.TargetPickpocketed);
			// Every precondition and effect uses TargetPickpocketed, so only goals asking for that
			// property select this action.
			effects.SetProperty( PROPERTY_KEY.TargetPickpocketed, PROPERTY_TYPE.Boolean, true );			
		}


		//--------------------------------
		public override bool CanDoBoth(Action other)
		{			
			// Pursuit or an action with the Invalid id can run alongside; every other action
			// cannot.
			if( other.GetID() == ActionID.Pursuit || other.GetID() == ActionID.Invalid)
				return true;
			
			return false;
		}



		//--------------------------------
		public override void Activate(Actor context, WorldState goal)
		{
			// All three stages pass false to the base hooks, keeping them in pickpocket mode.
			OnActivate(context, goal, false);
		}

		//--------------------------------
		public override void Execute(Actor context, WorldState goal) 
		{
			OnExecute(context, goal, false);
		}

		//--------------------------------
		public override void Deactivate(Actor context, WorldState goal)
		{
			OnDeactivate(context, goal, false);
		}		
	}	
		
}
