/*
 * Makes the actor place a radio call, either to clear a blocked path when the goal has PathClear
 * or to raise an alert when it has RaiseAlert. GetCallType picks the call type and the goal
 * property that receives the result. Activate clears that property's bool, IsComplete writes the
 * call result into it, and Deactivate passes it on to DeactivateRadioCall.
 */
using System;
using UnityEngine;

namespace AI
{
	[UnityEngine.Scripting.Preserve]
	public class RadioForHelpAction : Action
	{
		public RadioForHelpAction() 
		{
			id = ActionID.RadioForHelp;
			priority = 1.0f;
			canInterrupt = false;
			baseCost = 30.0f;
			timeCostScaler = 0;
		}
		
		
		public override bool IsValid (Actor context)
		{
			return true;
		}

		public override bool ValidateContextPreconditions (Actor context, WorldState goal)
		{
			WorldStateProperty goalProperty = goal.GetProperty (PROPERTY_KEY.PathClear);
			bool result;

			if(goalProperty != null)
			{
				// With PathClear in the goal, the call is allowed only for a door that is hacked
				// shut and has at least one hack not already being unlocked by an AI; any other
				// obstruction gives false.
				result = false;
				Door doorComp = goalProperty.contextualData != null ? goalProperty.contextualData.GetComponent<Door>() : null;
				if(doorComp != null && doorComp.DoorHacks != null && doorComp.IsHackedShut)
				{
					for(int i = 0; i < doorComp.DoorHacks.Length; i++)
					{
						if(doorComp.DoorHacks[i] != null && !doorComp.DoorHacks[i].IsDoorBeingUnlockedByAI())
						{
							result = true;
							break;
						}
					}
				}

				if (result && GlobalThreatLevelManager.Instance != null)
					result &= GlobalThreatLevelManager.Instance.CallCenter.CanTakeCall () || context.IsMakingRadioCall(1);
			}
			else
			{
				// A goal without PathClear, for example one with only RaiseAlert, is always valid.
				result = true;
			}

			return result;
		}

		public override void Initialize ()
		{
			base.Initialize ();
			effects.SetProperty (PROPERTY_KEY.PathClear, PROPERTY_TYPE.Boolean, true);
			effects.SetProperty (PROPERTY_KEY.RaiseAlert, PROPERTY_TYPE.Boolean, true);
		}

		public override bool IsComplete (Actor context, WorldState goal)
		{
			bool isComplete;
			bool hacked;
			WorldStateProperty prop;
			int callType = GetCallType (goal, out prop);
			
			if (context.IsRadioCallComplete (callType))
			{
				// A finished call reports true unless the radio was hacked, and a canceled call
				// reports false. Example: the call is complete and IsRadioHacked returns true, so
				// boolValue becomes false.
				hacked = !context.IsRadioHacked ();
				isComplete = true;
			}
			else if (context.IsRadioCallCanceled (callType))
			{
				hacked = false;
				isComplete = true;
			}
			else
			{
				isComplete = false;
				hacked = isComplete;
			}

			if (isComplete && prop != null)
			{
				prop.boolValue = hacked;
			}

			return isComplete;
		}

		private int GetCallType (WorldState goal, out WorldStateProperty prop)
		{
			prop = goal.GetProperty (PROPERTY_KEY.PathClear);
			WorldStateProperty alertProp = goal.GetProperty (PROPERTY_KEY.RaiseAlert);

			int type;

			// PathClear wins when both properties are present. The order is type 1 with PathClear,
			// then type 2 with RaiseAlert, and otherwise NoCallRequired with no property.
			if (prop != null)
			{
				type = 1;
			}
			else if (alertProp != null)
			{
				type = 2;
				prop = alertProp;
			}
			else
			{
				type = RadioCallType.NoCallRequired;
				prop = null;
			}

			return type;
		}

		public override void Activate (Actor context, WorldState goal)
		{
			WorldStateProperty prop;
			int callType = GetCallType (goal, out prop);
			context.ActivateRadioCall (callType);
			if (prop != null)
				prop.boolValue = false;
		}
		
		public override void Execute (Actor context, WorldState goal)
		{
			context.ExecuteRadioCall ();
		}
		
		public override void Deactivate (Actor context, WorldState goal)
		{
			WorldStateProperty prop;
			GetCallType (goal, out prop);
			context.DeactivateRadioCall (prop != null && prop.boolValue, prop != null ? prop.contextualData : null);
			base.Deactivate (context, goal);
		}
	}
}
