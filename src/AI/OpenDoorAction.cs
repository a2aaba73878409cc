/*
 * Plans and performs opening the door held in the goal's DoorOpened property. ApplyPreconditions
 * marks the property as failed, picks a stand position at the door, and adds a move there when the
 * actor isn't already close. IsComplete waits for the actor's alignment flag and records whether
 * the door is open. Deactivate then passes that result to EndOpenDoor as the success value. The
 * action may run together with a GotoTarget action.
 */
using UnityEngine;
using UnityEngine.Scripting;

namespace AI
{
	[Preserve]
	public class OpenDoorAction : Action
	{
		public OpenDoorAction()
		{
			id = ActionID.OpenDoor;
			priority = 2;
			canInterrupt = false;
		}

		public override bool IsValid(Actor context)
		{
			return true;
		}

		public override bool ValidateContextPreconditions(Actor context, WorldState goal)
		{
			return true;
		}

		public override void Initialize()
		{
			base.Initialize();

			effects.SetProperty(PROPERTY_KEY.DoorOpened, PROPERTY_TYPE.Variable, PROPERTY_KEY.DoorOpened);
		}

		public override void ApplyPreconditions(Actor context, WorldState worldStateGoal)
		{
			WorldStateProperty doorProperty = worldStateGoal.GetProperty(PROPERTY_KEY.DoorOpened);
			if (doorProperty != null)
			{
				//default return value so that we fail if door isn't valid
				doorProperty.boolValue = false;

				//use the contextual object here, because it's not live and in the world
				if (doorProperty.contextualData != null)
				{
					GameObject go = doorProperty.contextualData;
					
					// The 0.3 and 1.0 tolerances passed to IsApproxAtPosition decide whether a
					// move step is needed; within them, no movement is added.
					Vector3 standPosition = context.PositionSelectionAtDoor(go);

					if (!context.IsApproxAtPosition(standPosition, 0.3f, 1.0f))
					{
						//add precondition for moving to target
						worldStateGoal.SetProperty(PROPERTY_KEY.AtTargetPosition, PROPERTY_TYPE.Vector3, standPosition);
					}
				}
			}
		}
		
		public override bool CanDoBoth(Action other)
		{
			// Allows this action to run together with GotoTarget and rejects every other action.
			return other.GetID() == ActionID.GotoTarget;
		}

		public override bool IsComplete(Actor context, WorldState goal)
		{
			bool isComplete = false;

			WorldStateProperty doorProperty = goal.GetProperty(PROPERTY_KEY.DoorOpened);
			if (doorProperty != null)
			{
				if (doorProperty.contextualData != null)
				{				
					Door door = doorProperty.contextualData.GetComponent<Door>();
					if (door != null)
					{
						// Completion follows the actor's alignment flag rather than the door
						// state; the door state is stored separately as the success flag.
						isComplete = context.AlignedToOpenDoor;
						doorProperty.boolValue = door.IsOpen();
					}
				}
			}

			return isComplete;
		}

		public override void Activate(Actor context, WorldState goal)
		{
			context.BeginOpenDoor();
		}

		public override void Execute(Actor context, WorldState goal)
		{
			WorldStateProperty doorProperty = goal.GetProperty(PROPERTY_KEY.DoorOpened);
			if ( doorProperty != null ) 
			{
				// contextualData is passed through without a null check.
				context.UpdateOpenDoor(doorProperty.contextualData);
			}
        }

		public override void Deactivate(Actor context, WorldState goal)
		{
			base.Deactivate(context, goal);

			WorldStateProperty doorProperty = goal.GetProperty(PROPERTY_KEY.DoorOpened);
			if (doorProperty != null)
			{
				// boolValue holds the door state recorded by the last IsComplete call, or the
				// false set in ApplyPreconditions if IsComplete never found a Door.
				context.EndOpenDoor(doorProperty.contextualData, doorProperty.boolValue);
			}
			else
			{
				Debug.LogError("[OpenDoorAction] No WorldStateProperty with key DoorOpened. Cannot determine success of action.");
				context.EndOpenDoor(null, false);
			}
		}
	}
}
