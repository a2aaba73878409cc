/*
 * Base for actions that move to a target object and use it, driven by a per-actor
 * UseSmartObjectActionData. Its State steps through Aligning, BeginInteracting,
 * ActivelyInteracting and Completed. Activate checks usage restrictions, then either fills the
 * data and starts alignment or resets the data. Execute advances State each tick, IsValid fails
 * when State is None, and IsComplete succeeds at Completed. Subclasses pick the required component
 * and hook each stage through the protected virtual methods, while the sealed public methods fix
 * the order.
 */
using System;
using UnityEngine;

namespace AI
{
	[UnityEngine.Scripting.Preserve]
	public abstract class UseSmartObjectAction : Action
	{
		protected PROPERTY_KEY mainPropertyKey;
		protected bool mainPropertyValue;
		private bool restrictionFailure;

		public UseSmartObjectAction() :base()
		{
			priority = 1.0f;
			canInterrupt = false;
			timeCostScaler = 1000.0f;
			distanceCostScaler = 1.0f;
			// Initialize reads these two fields to build the precondition and the effect.
			mainPropertyKey = PROPERTY_KEY.UsingObject;
			mainPropertyValue = true;
			dataType = typeof(UseSmartObjectActionData);
		}
		
		public sealed override bool IsValid(Actor context)
		{
			return GetSmartObjectData(context).State != Actor.SmartObjectUseState.None;
		}

		public sealed override void Initialize ()
		{
			base.Initialize ();
			preConditions.SetProperty (PROPERTY_KEY.AtTargetPosition, PROPERTY_TYPE.Variable, mainPropertyKey);
			effects.SetProperty (mainPropertyKey, PROPERTY_TYPE.Boolean, mainPropertyValue);
		}

		public override bool ValidateContextPreconditions (Actor context, WorldState goal)
		{
			bool valid;
			bool baseValid = base.ValidateContextPreconditions (context, goal);

			if (baseValid)
			{
				// The target comes from the goal's main property; a null component of interest
				// rejects it.
				GameObject target = goal.GetProperty (mainPropertyKey).contextualData;
				Component comp = GetComponentOfInterest (target);
				valid = comp != null;
			}
			else
			{
				valid = false;
			}

			return valid;
		}

		protected virtual Component GetComponentOfInterest (GameObject contextualData)
		{
			// The default accepts any object, since every GameObject has a transform.
			return contextualData.transform;
		}
		
		public sealed override bool IsComplete(Actor context, WorldState goal)
		{
			return GetSmartObjectData(context).State == Actor.SmartObjectUseState.Completed;
		}
		
		public sealed override void Activate(Actor context, WorldState goal)
		{
			WorldStateProperty prop = goal.GetProperty(mainPropertyKey);
			GameObject target = prop.contextualData;
			Component comp = GetComponentOfInterest (prop.contextualData);

			// Restrictions are checked first; a failing restriction also triggers the can't-use
			// response.
			if (CheckUsageRestrictions (context, prop.contextualData) && comp != null)
			{
				UseSmartObjectActionData data = GetSmartObjectData (context);
				data.SmartObject = target;
				data.AiNode = target.GetComponent<AINode>();
				data.Component = comp;
				
				BeginUsingSmartObject (context, data);
				restrictionFailure = false;
			}
			else
			{
				// On failure the data is reset, and restrictionFailure tells Deactivate not to end
				// a use that never began.
				GetSmartObjectData (context).ResetToDefaults ();
				restrictionFailure = true;
			}
		}

		private bool CheckUsageRestrictions (Actor context, GameObject target)
		{
			bool passedRestrictions;
			UsageRestrictions restrict = target.GetComponent<UsageRestrictions>();
			if (restrict != null)
			{
				object dialogData;
				UsageRestrictions.ESatisfaction satisfaction = restrict.DoesActorSatisfy (context, out dialogData, false);

				if (UsageRestrictions.IsSatisfied (satisfaction))
				{
					passedRestrictions = true;
				}
				else
				{
					// An unmet restriction is notified and the actor plays a dialog saying why the
					// object can't be used.
					restrict.OnNotSatisfied (context);
					context.PlayDialogForCantUseSmartObject (target, satisfaction, dialogData);
					passedRestrictions = false;
				}
			}
			else
			{
				passedRestrictions = true;
			}

			return passedRestrictions;
		}

		protected virtual void BeginUsingSmartObject (Actor context, UseSmartObjectActionData data)
		{
			// Covering stays blocked for the whole use; EndUsingSmartObject clears it again.
			context.BlockCovering = true;

			if (ShouldAlignAnimation (context, data))
			{
				BeginAlignmentToSmartObject (context, data);
			}
			else
			{
				data.State = Actor.SmartObjectUseState.BeginInteracting;
				context.InteractAnimAlignment.Alignment = null;
			}

			// If alignment was skipped or could not start, interaction begins in this same call.
			if (data.State == Actor.SmartObjectUseState.BeginInteracting)
				BeginSmartObjectInteraction (context, data);

		}

		protected virtual bool ShouldAlignAnimation (Actor context, UseSmartObjectActionData data)
		{
			return true;
		}

		protected virtual bool StartAlignmentBeforeAnimation (Actor context, UseSmartObjectActionData data)
		{
			return true;
		}

		protected virtual void BeginAlignmentToSmartObject (Actor context, UseSmartObjectActionData data)
		{
			// If the actor cannot start aligning, alignment is skipped and interaction starts
			// instead.
			if (context.BeginAlignmentToSmartObject (data.SmartObject))
			{
				data.State = Actor.SmartObjectUseState.Aligning;
			}
			else
			{
				data.State = Actor.SmartObjectUseState.BeginInteracting;
			}
		}

		protected virtual void UpdateSmartObjectAlignment (Actor context, UseSmartObjectActionData data)
		{
			if (context.UpdateSmartObjectAlignment ())
			{
				data.State = Actor.SmartObjectUseState.BeginInteracting;
			}
		}

		protected UseSmartObjectActionData GetSmartObjectData (Actor context)
		{
			return GetData (context) as UseSmartObjectActionData;
		}

		public sealed override void Execute(Actor context, WorldState goal)
		{
			UseSmartObjectActionData data = GetSmartObjectData (context);

			// These are separate ifs, so one tick can run several stages. Example: alignment
			// finishes, State becomes BeginInteracting, BeginSmartObjectInteraction sets
			// ActivelyInteracting, and the update runs in the same call.
			if (data.State == Actor.SmartObjectUseState.Aligning)
			{
				UpdateSmartObjectAlignment (context, data);
			}
			if (data.State == Actor.SmartObjectUseState.BeginInteracting)
				BeginSmartObjectInteraction (context, data);
			
			if (data.State == Actor.SmartObjectUseState.ActivelyInteracting)
			{
				if (!ShouldHaltUse (context, data))
				{
					UpdateSmartObjectInteraction (context, data);
				}
				else
				{
					// Halting sets State to None, which IsValid then reports as invalid.
					data.State = Actor.SmartObjectUseState.None;
				}
			}
			if (data.State == Actor.SmartObjectUseState.Completed)
				CompleteUseSmartObject (context, data);
		}

		protected virtual void BeginSmartObjectInteraction (Actor context, UseSmartObjectActionData data)
		{
			data.State = Actor.SmartObjectUseState.ActivelyInteracting;
			context.ActivateSmartObject(data.SmartObject);
		}

		protected virtual void UpdateSmartObjectInteraction (Actor context, UseSmartObjectActionData data)
		{

		}

		protected virtual bool ShouldHaltUse (Actor context, UseSmartObjectActionData data)
		{
			// By default, use halts as soon as the actor is no longer ENGAGING.
			return context.GetEngagementStatus () != Actor.EngagementStatus.ENGAGING;
		}

		protected virtual void CompleteUseSmartObject (Actor context, UseSmartObjectActionData data)
		{
			context.CompleteUseSmartObject(data.SmartObject);
		}

		public sealed override void Deactivate(Actor context, WorldState goal)
		{ 
			if (!restrictionFailure)
			{
				EndUsingSmartObject (context, GetSmartObjectData (context));
				context.ResetRadioCallPerception ();
			}
		}

		protected virtual void EndUsingSmartObject (Actor context, UseSmartObjectActionData data)
		{
			context.DeactivateSmartObject(data.SmartObject);
			context.InteractAnimAlignment.Alignment = null;
			context.BlockCovering = false;

			// After teardown the whole per-actor data returns to its defaults.
			GetData(context).ResetToDefaults();
		}
	}
}
