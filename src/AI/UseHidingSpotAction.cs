/*
 * Puts an actor inside a hiding spot point of interest, satisfying the InsideHidingSpot property.
 * Preconditions accept only goals whose contextual object carries a PointOfInterest flagged as a
 * hiding spot. Begin reserves the spot and activates hiding, each update refreshes the spot and
 * runs the hide step, and end deactivates before the base end.
 */
using UnityEngine;

namespace AI {
    [UnityEngine.Scripting.Preserve]
    public class UseHidingSpotAction : UseSmartObjectAction {
        
        public UseHidingSpotAction() {
            id = ActionID.UseHidingSpot;
            mainPropertyKey = PROPERTY_KEY.InsideHidingSpot;
        }

        public override bool ValidateContextPreconditions(Actor context, WorldState goal) {
            GameObject obj = goal.GetProperty(mainPropertyKey).contextualData;
            if (obj != null) {
                PointOfInterest poi = obj.GetComponent<PointOfInterest>();
                // False when the component is absent or is not a hiding spot; a null contextual
                // object also yields false below.
                return poi != null && poi.IsHidingSpot;
            }
            return false;
        }
        
        protected override Component GetComponentOfInterest(GameObject contextualData) {
            return contextualData.GetComponent<PointOfInterest>();
        }
        
        protected override void BeginSmartObjectInteraction(Actor context, UseSmartObjectActionData data) {
            base.BeginSmartObjectInteraction(context, data);
            PointOfInterest smartObject = data.Component as PointOfInterest;
            context.RequestPOIUse(smartObject);
            context.UseHidingSpotAction_Activate(smartObject);
        }

        protected override bool ShouldHaltUse(Actor context, UseSmartObjectActionData data) {
            // Use halts as soon as the actor's current hiding spot is no longer this component.
            return context.CurrentHidingSpot != data.Component;
        }

        /// <summary>
        /// Skips the base update and never sets State to completed itself.
        /// </summary>
        protected override void UpdateSmartObjectInteraction(Actor context, UseSmartObjectActionData data) {
            PointOfInterest hidingSpotUsed = data.Component as PointOfInterest;
            context.UpdatePointOfInterestOnUse(hidingSpotUsed);
            context.UseHidingSpotAction_Execute(hidingSpotUsed);
        }
        
        protected override void CompleteUseSmartObject(Actor context, UseSmartObjectActionData data) {
            base.CompleteUseSmartObject(context, data);
        }
        
        protected override void EndUsingSmartObject(Actor context, UseSmartObjectActionData data) {
            PointOfInterest hidingSpotUsed = data.Component as PointOfInterest;
            context.UseHidingSpotAction_Deactivate(hidingSpotUsed);
            base.EndUsingSmartObject(context, data);
        }

    }

}
