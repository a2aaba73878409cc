/*
 * Specializes the smart-object use flow for objects carrying an AbstractInteractable. The base
 * class drives the state machine. These overrides keep the weapon holstered and forward begin,
 * per-tick update, completion and end to the interactable.
 */
using UnityEngine;

namespace AI
{
	[UnityEngine.Scripting.Preserve]
	public class UseInteractableAction : UseSmartObjectAction
	{
		public UseInteractableAction() : base()
		{
			id = ActionID.UseInteractable;
		}

		protected override Component GetComponentOfInterest (GameObject contextualData)
		{
			// A null result makes the base ValidateContextPreconditions reject the target and
			// Activate take its failure path.
			Component comp = contextualData.GetComponent<AbstractInteractable> ();
			return comp;
		}

		protected override void BeginSmartObjectInteraction(Actor context, UseSmartObjectActionData data)
		{
			base.BeginSmartObjectInteraction (context, data);
			context.ShouldKeepWeaponHolstered = true;
			context.HolsterActiveWeapon(false);
			AbstractInteractable interactable = data.Component as AbstractInteractable;
			// The base call first sets State to ActivelyInteracting and activates the object; then
			// the interactable's own use begins.
			interactable.BeginUse (context);
		}

		protected override void UpdateSmartObjectInteraction(Actor context, UseSmartObjectActionData data)
		{
			base.UpdateSmartObjectInteraction (context, data);
			AbstractInteractable interactable = data.Component as AbstractInteractable;
			// When UpdateUse returns true, State becomes Completed, and the base Execute then
			// calls CompleteUseSmartObject in the same tick.
			if (interactable.UpdateUse (context))
			{
				data.State = Actor.SmartObjectUseState.Completed;
			}


		}

		protected override void CompleteUseSmartObject(Actor context, UseSmartObjectActionData data)
		{
			AbstractInteractable interactable = data.Component as AbstractInteractable;
			interactable.CompleteUse (context);
			base.CompleteUseSmartObject (context, data);
		}

		protected override void EndUsingSmartObject(Actor context, UseSmartObjectActionData data)
		{
			AbstractInteractable interactable = data.Component as AbstractInteractable;

			interactable.EndUse (context);
			// The holster lock is released before the base teardown resets the data.
			context.ShouldKeepWeaponHolstered = false;
			base.EndUsingSmartObject (context, data);
		}
	}
}
