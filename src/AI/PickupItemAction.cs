using UnityEngine;

namespace AI
{
	//=========================================
	[UnityEngine.Scripting.Preserve]
	public class PickupItemAction : Action
	{
		//-----------------------------------------
		public PickupItemAction() : base()
		{
			id = ActionID.PickUp;
			priority = 1f; 
			canInterrupt = false;
		}
		
		//-----------------------------------------
		public override bool IsValid(Actor context)
		{
			return true;
		}
		
		//-----------------------------------------
		public override void Initialize()
		{	
			//The key here is that for this preconditions to work they need to be added compatible with the way GotoTarget action 
			//add the same parameters along with the target
			preConditions.SetProperty( PROPERTY_KEY.AtTargetPosition, PROPERTY_TYPE.Variable,  PROPERTY_KEY.HasItem);
			effects.SetProperty( PROPERTY_KEY.HasItem, PROPERTY_TYPE.Boolean, true );			
		}

		//-----------------------------------------
		public override bool  ValidateContextPreconditions(Actor context, WorldState goal)
		{
			//If in goal we state the action is to put an item in the inventory
			//if the target item (PROPERTY_KEY.HasItem with a value) is inside a container
			//make sure we can open the container by means of a key or lockpicking.

			GameObject pickedUpItemObject   = goal.GetProperty( PROPERTY_KEY.HasItem).contextualData;
			if(pickedUpItemObject != null )
			{
				PickUpItem  item = pickedUpItemObject.GetComponent<PickUpItem>();
				return (item != null && item.CanBePickedUp());
			}
			// A goal with no target item can never be planned with this action.
			return false;
		}

		//-----------------------------------------
		public override bool IsComplete(Actor context, WorldState goal)
		{
			// Reports complete at once; the whole pickup happens during Activate.
			return true;
		}
		
		//-----------------------------------------
		public override void Activate(Actor context, WorldState goal)
		{
			GameObject   pickedUpItemObject  = goal.GetProperty( PROPERTY_KEY.HasItem).contextualData;
			if(pickedUpItemObject != null )
			{
				PickUpItem  item    = pickedUpItemObject.GetComponent<PickUpItem>();
				// Picks up only within 1 unit of the item; if the actor is farther away the action
				// finishes having done nothing.
				if(item != null && context.IsApproxAtPosition(item.transform.position,1f) ) 
				{
					item.PickUp(context);
				}
			}
		}
		
		//-----------------------------------------
		public override void Execute(Actor context, WorldState goal)  
		{
		}

		//-----------------------------------------
		public override void Deactivate(Actor context, WorldState goal)
		{	
		}
	}
}
