/*
 * Has an actor open an item container point of interest to satisfy the HasItem property.
 * Preconditions require a contextual PointOfInterest flagged as an item container. Whether to
 * align, and when, depends on the container's animation and contents. Begin reserves the POI and
 * starts the actor's container use, and updates run until the actor reports completion. End
 * releases the POI, clears its animation parameters, resets TimeUsingPoi to zero and finishes the
 * container use before the base end.
 */
using System;
using UnityEngine;

namespace AI {
    [UnityEngine.Scripting.Preserve]
    public class UseItemContainerAction : UseSmartObjectAction {
        
        public UseItemContainerAction() {
            id = ActionID.UseItemContainer;
            mainPropertyKey = PROPERTY_KEY.HasItem;
        }

        public override bool ValidateContextPreconditions(Actor context, WorldState goal) {
            GameObject obj = goal.GetProperty(mainPropertyKey).contextualData;
            if (obj != null) {
                PointOfInterest poi = obj.GetComponent<PointOfInterest>();
                return poi != null && poi.IsItemContainer;
            }
            return false;
        }

        protected override Component GetComponentOfInterest(GameObject contextualData) {
            return contextualData.GetComponent<PointOfInterest>();
        }
        
        protected override bool ShouldAlignAnimation(Actor context, UseSmartObjectActionData data) {
            PointOfInterest poi = data.Component as PointOfInterest;

            ItemContainer itemContainer = poi.ItemContainer;
            IAnimationPlaybackData playbackData = context.GetPlaybackData(poi.GetAnimationId());
            // Aligns only when playback data exists and the animation is driven by an int
            // parameter or the container holds items; a container with zero items and a non-int
            // animation skips alignment.
            return playbackData != null && (playbackData.PlayType == AnimParameterType.Int || itemContainer.GetItemCount() > 0);
        }

        protected override bool StartAlignmentBeforeAnimation(Actor context, UseSmartObjectActionData data) {
            PointOfInterest poi = data.Component as PointOfInterest;
            IInteractAnimId anim = poi.GetAnimationId();
            bool isOpeningALocker = anim == InteractAnimConverter.Convert(AnimHashes.AnimationType.Item_Locker);
            // Alignment starts before the animation for every animation except the locker one,
            // which returns false.
            return !isOpeningALocker;
        }
        
        protected override void BeginSmartObjectInteraction(Actor context, UseSmartObjectActionData data) {
            base.BeginSmartObjectInteraction(context, data);
            PointOfInterest smartObject = data.Component as PointOfInterest;
            context.RequestPOIUse(smartObject);
            context.BeginUseItemContainer(smartObject);
        }

        protected override void UpdateSmartObjectInteraction(Actor context, UseSmartObjectActionData data) {
            PointOfInterest containerUsed = data.Component as PointOfInterest;
            if(context.UpdateUseItemContainer(containerUsed)) {
                // Completion is set only when the actor reports the container use done.
                data.State = Actor.SmartObjectUseState.Completed;
            }
        }
        
        protected override void CompleteUseSmartObject(Actor context, UseSmartObjectActionData data) {
            base.CompleteUseSmartObject(context, data);
        }
        
        protected override void EndUsingSmartObject(Actor context, UseSmartObjectActionData data) {
            PointOfInterest containerUsed = data.Component as PointOfInterest;
            // Releasing the reservation and zeroing TimeUsingPoi leave no reservation or elapsed
            // time behind for the next point of interest action.
            context.RequestPOIUse(null);
            context.ClearPoiAnimationParameters(containerUsed);
            context.TimeUsingPoi = 0f;
            context.EndUseItemContainer(containerUsed);
            base.EndUsingSmartObject(context, data);
        }

    }

}
