/*
 * Smart-object action aimed at a Distraction component: the base class drives the interaction
 * stages, and this class plays the distraction's reaction animation on start, completes once the
 * component is gone or disabled, and clears that animation at the end.
 */
using UnityEngine;
using UnityEngine.Scripting;

namespace AI
{
	/// <summary>
	/// Its effect sets DistractionActive to false.
	/// </summary>
	[Preserve]
	public class DeactivateDistractionAction : UseSmartObjectAction
	{
		public DeactivateDistractionAction()
		{
			id = ActionID.DeactivateDistraction;
			mainPropertyKey = PROPERTY_KEY.DistractionActive;
			mainPropertyValue = false;
			dataType = typeof(DeactivateDistractionActionData);
		}

		protected override UnityEngine.Component GetComponentOfInterest(GameObject contextualData)
		{
			return contextualData.GetComponent<Distraction>();
		}

		protected override void BeginSmartObjectInteraction(Actor context, UseSmartObjectActionData data)
		{
			base.BeginSmartObjectInteraction(context, data);
			Distraction distraction = data.Component as Distraction;
			IInteractAnimId reactionType = distraction.GetReactionType();
			(data as DeactivateDistractionActionData).AnimType = reactionType;
			context.PlayInteractableAnimation(reactionType);
		}

		protected override void UpdateSmartObjectInteraction(Actor context, UseSmartObjectActionData data)
		{
			base.UpdateSmartObjectInteraction(context, data);

			Distraction distraction = data.Component as Distraction;
			// The distraction itself signals completion: once it is destroyed or disabled, the
			// interaction state becomes Completed.
			if(distraction == null || !distraction.enabled)
			{
				data.State = Actor.SmartObjectUseState.Completed;
			}
		}

		protected override void CompleteUseSmartObject(Actor context, UseSmartObjectActionData data)
		{
			base.CompleteUseSmartObject(context, data);
		}

		protected override void EndUsingSmartObject(Actor context, UseSmartObjectActionData data)
		{
			// Clears the animation stored when the interaction began, before the base class ends
			// the use.
			context.ClearAnimationParameters((data as DeactivateDistractionActionData).AnimType);
			base.EndUsingSmartObject(context, data);
		}

		public class DeactivateDistractionActionData : UseSmartObjectActionData
		{
			public DeactivateDistractionActionData() : base()
			{
			}

			public IInteractAnimId AnimType { get; set; }
		}
	}
}
