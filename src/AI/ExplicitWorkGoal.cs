/*
 * Sends the agent to work with an object. CalculateRelevance takes the perceived target if
 * IsExplicitTargetRelevant accepts it, and otherwise a hiding spot that perception reports a
 * target inside. Capture work on such a spot scores 11, and ordinary work scores 3. The chosen
 * object becomes the UsingObject goal state and the result of GetGoalTarget. A new plan is made on
 * reselection only when no smart-object use is under way.
 */
using UnityEngine;
using UnityEngine.Scripting;

namespace AI
{
    [Preserve]
    public class ExplicitWorkGoal : Goal
    {
        private const float normalWorkRelevance   = 3f;
        private const float workToCaptureRelevance = 11f;

        private GameObject       target;

        public ExplicitWorkGoal()
        {
        }

        public override void Initialize()
        {
            base.Initialize();
            intrinsicRelevance = normalWorkRelevance;
        }

        public override void ApplySatisfactionProperties(ref WorldState worldState)
        {
            worldState.SetProperty(PROPERTY_KEY.UsingObject, PROPERTY_TYPE.Variable, target);
        }

        public override void CalculateRelevance()
        {
            GameObject explicitTarget = contextOwner.GetCurrentPerception().target;
            GameObject workTarget     = IsExplicitTargetRelevant(explicitTarget) ? explicitTarget : null;

            // This is used both as the fallback target and, below, to detect whether the chosen
            // target is the occupied hiding spot.
            PointOfInterest disguisedHidingSpot = contextOwner.GetCurrentPerception().hidingSpotWithTargetInside;

            if (workTarget == null && disguisedHidingSpot != null)
            {
                workTarget = disguisedHidingSpot.gameObject;
            }

            if (workTarget != null)
            {
                // Without an available alignment, the target is dropped and the goal scores 0.
                if (contextOwner.ThinksHasAvailableAlignment(workTarget))
                {
                    // Example: the perceived target is rejected and a hiding spot with someone
                    // inside is reported, with alignment available. workTarget is then the spot,
                    // so relevance is 11. A relevant explicit target takes precedence and scores 3
                    // unless it is that same spot.
                    if (disguisedHidingSpot != null && disguisedHidingSpot.gameObject == workTarget)
                    {
                        relevance = workToCaptureRelevance;
                    }
                    else
                    {
                        relevance = intrinsicRelevance;
                    }

                    target = workTarget;
                }
                else
                {
                    relevance = 0f;
                    target    = null;
                }
            }
            else
            {
                relevance = 0f;
                target    = null;
            }
        }

        public override bool IsFulfilled(WorldState state)
        {
            WorldStateProperty worldStateProperty = state.GetProperty(PROPERTY_KEY.UsingObject);
            bool interacted = worldStateProperty != null && worldStateProperty.boolValue;

            return interacted;
        }

        /// <summary>
        /// For a non-null object, it first accepts an inactive DynamicDistraction, then (for
        /// non-player owners) any PointOfInterest. If the object has an AbstractInteractable, its
        /// CanPlanInteract result replaces whatever was decided before. A null object is never
        /// relevant.
        /// </summary>
        private bool IsExplicitTargetRelevant(GameObject explicitTarget)
        {
            bool isRelevant = true;

            if (explicitTarget != null)
            {
                isRelevant = false;

                if (!isRelevant)
                {
                    var dynamicDistraction = explicitTarget.GetComponent<DynamicDistraction>();
                    isRelevant = dynamicDistraction != null && !dynamicDistraction.IsActivated();
                }

                if (!isRelevant && !contextOwner.IsPlayer())
                {
                    var pointOfInterest = explicitTarget.GetComponent<PointOfInterest>();

                    isRelevant = pointOfInterest != null;
                }

                var interObj = explicitTarget.GetComponent<AbstractInteractable>();
                isRelevant |= interObj != null;

                if (interObj != null)
                {
                    isRelevant = interObj.CanPlanInteract(contextOwner);
                }
            }
            else
            {
                isRelevant = false;
            }

            return isRelevant;
        }

        public override bool CreateNewPlanWhenReselected()
        {
            UseSmartObjectActionData smartObjectPlan = contextOwner.GetActionData<UseSmartObjectActionData>();
            // Replans when there is no smart-object action data or its state is Completed or None;
            // reselection during use keeps the current plan.
            return (smartObjectPlan == null || smartObjectPlan.State == Actor.SmartObjectUseState.Completed || smartObjectPlan.State == Actor.SmartObjectUseState.None);
        }

        public override GameObject GetGoalTarget()
        {
            return target;
        }
    }
}
