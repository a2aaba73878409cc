/*
 * Lets an actor traverse an air duct found on the contextual object, satisfying the TraversedVent
 * property. The actor's airduct calls sit on top of the shared smart object flow: begin runs after
 * the base begin, update runs every tick until the actor reports done, and end runs before the
 * base end.
 */
using UnityEngine;

namespace AI {
    [UnityEngine.Scripting.Preserve]
    public class UseAirDuctAction : UseSmartObjectAction {
        
        public UseAirDuctAction() {
            id = ActionID.TraverseAirDuct;
            mainPropertyKey = PROPERTY_KEY.TraversedVent;
        }

        protected override Component GetComponentOfInterest(GameObject contextualData) {
            return contextualData.GetComponent<AirDuct>();
        }

        protected override void BeginSmartObjectInteraction(Actor context, UseSmartObjectActionData data) {
            base.BeginSmartObjectInteraction(context, data);
            context.BeginAirduct(data.Component as AirDuct);
        }

        protected override void UpdateSmartObjectInteraction(Actor context, UseSmartObjectActionData data) {
            base.UpdateSmartObjectInteraction(context, data);
            // A true return marks the use completed; until then the state is left untouched.
            if(context.UpdateAirduct()) {
                data.State = Actor.SmartObjectUseState.Completed;
            }
        }

        protected override void CompleteUseSmartObject(Actor context, UseSmartObjectActionData data) {
            base.CompleteUseSmartObject(context, data);
        }

        protected override void EndUsingSmartObject(Actor context, UseSmartObjectActionData data) {
            context.EndUseAirDuct();
            base.EndUsingSmartObject(context, data);
        }

    }

}
