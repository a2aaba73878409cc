/*
 * Makes the actor activate a dynamic distraction on a target object through the shared
 * smart-object flow. The base class drives the interaction, and this class adds to each stage: it
 * starts the generic interact animation on begin, marks the use completed once that animation is
 * ending, and activates the distraction on completion. It also clears the animation flag when use
 * ends.
 */
using UnityEngine;

namespace AI
{
	[UnityEngine.Scripting.Preserve]
	public class ActivateDistractionAction : UseSmartObjectAction
	{
		public ActivateDistractionAction()
		{
			id = ActionID.ActivateDistraction;
			mainPropertyKey = PROPERTY_KEY.DistractionActive;
			mainPropertyValue = true;
		}

		protected override Component GetComponentOfInterest(GameObject contextualData)
		{
			return contextualData.GetComponent<DynamicDistraction>();
		}

		protected override void BeginSmartObjectInteraction(Actor context, UseSmartObjectActionData data)
		{
			base.BeginSmartObjectInteraction(context, data);

			context.GetAnimator().SetBool(AnimHashes.interactGeneric, true);
		}

		protected override void UpdateSmartObjectInteraction(Actor context, UseSmartObjectActionData data)
		{
			base.UpdateSmartObjectInteraction(context, data);

			// Completion follows the animation rather than a timer, so the use is only marked
			// Completed once the tagged interact animation is ending.
			if (context.IsEndingAnimationTag(AnimHashes.interactGeneric, 0))
			{
				data.State = Actor.SmartObjectUseState.Completed;
			}
		}

		protected override void CompleteUseSmartObject(Actor context, UseSmartObjectActionData data)
		{
			var distraction = data.Component as DynamicDistraction;
			// The activation and the escape to cover are skipped together if the distraction is
			// already activated, so it is never activated twice.
			if (!distraction.IsActivated())
			{
				distraction.Activate(context);
				context.DoQuickEscapeToCover();
			}

			base.CompleteUseSmartObject(context, data);
		}

		protected override void EndUsingSmartObject(Actor context, UseSmartObjectActionData data)
		{
			context.GetAnimator().SetBool(AnimHashes.interactGeneric, false);
			base.EndUsingSmartObject(context, data);
		}
	}
}
