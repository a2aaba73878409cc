/*
 * Chooses and keeps a hiding spot. CalculateRelevance compares the spot the owner already hides in
 * with a hiding spot in the current perception. It scores staying at 1.5, switching at 3, and an
 * uninterruptible hiding state at float.MaxValue. The chosen spot becomes the InsideHidingSpot
 * goal state and the result of GetGoalTarget. CreateNewPlanWhenReselected keeps the plan while the
 * owner already hides in that spot.
 */
using UnityEngine;
using UnityEngine.Scripting;

namespace AI
{
    [Preserve]
    public class HideGoal : Goal
    {
        private const float stayHidingRelevance   = 1.5f;
        private const float changeHidingRelevance = 3f;
        private const float uninteruptableRelevance = float.MaxValue;

        private GameObject target;

        public HideGoal()
        { }

        public override void Initialize()
        {
            base.Initialize();
            intrinsicRelevance = uninteruptableRelevance;
        }

        public override void ApplySatisfactionProperties(ref WorldState worldState)
        {
            worldState.SetProperty(PROPERTY_KEY.InsideHidingSpot, PROPERTY_TYPE.Variable, target);
        }

        public override void CalculateRelevance()
        {
            bool inHidingSpotUninteruptableState = false;

            PointOfInterest currentSpot;
            
            // currentSpot is known only while the owner is actually hiding; otherwise any
            // perceived spot counts as new.
            if (contextOwner.IsInteractingWithHidingSpotForHiding())
            {
                currentSpot = contextOwner.CurrentHidingSpot;
                inHidingSpotUninteruptableState = contextOwner.IsInUninteruptableHidingSpotState();
            }
            else
            {
                inHidingSpotUninteruptableState = false;
                currentSpot = null;
            }

            if (inHidingSpotUninteruptableState)
            {
                // In an uninterruptible hiding state, the goal stays on the current spot at
                // maximum relevance and ignores perception.
                relevance = uninteruptableRelevance;
                target    = currentSpot.gameObject;
            }
            else
            {
                PointOfInterest newSpot                 = null;
                GameObject      detectedGameObject      = contextOwner.GetCurrentPerception().target;

                if (detectedGameObject != null)
                {
                    var pointOfInterest = detectedGameObject.GetComponent<PointOfInterest>();
                    
                    // Only PointOfInterest objects flagged IsHidingSpot are candidates; other
                    // perceived objects are ignored.
                    if (pointOfInterest != null && pointOfInterest.IsHidingSpot)
                    {
                        newSpot = pointOfInterest;    
                    }
                }

                if (newSpot == null)
                {
                    // When nothing new is perceived, the current spot (if any) becomes the
                    // candidate, which leads to the stay branch below.
                    newSpot = currentSpot;
                }

                
                if (newSpot != null)
                {
                    if (newSpot != currentSpot)
                    {
                        // detectedGameObject is non-null here, because newSpot differs from
                        // currentSpot only when it came from perception. Example: hiding in A and
                        // perceiving a reachable B gives 3 with target B. If B is unreachable, the
                        // result is 1.5 staying in A. If the owner is not hiding and B is
                        // unreachable, the result is 0.
                        if (contextOwner.ThinksHasAvailableAlignment(detectedGameObject))
                        {
                            relevance = changeHidingRelevance;
                            target    = newSpot.gameObject;
                        }
                        else if (currentSpot != null)
                        {
                            relevance = stayHidingRelevance;
                            target    = currentSpot.gameObject;
                        }
                        else
                        {
                            relevance = 0f;
                            target    = null;
                        }
                    }
                    else
                    {
                        relevance = stayHidingRelevance;
                        target    = newSpot.gameObject;
                    }
                }
                else
                {
                    relevance = 0f;
                    target    = null;
                }
            }
        }

        public override bool CreateNewPlanWhenReselected()
        {
            // No replan happens only when the owner is hiding in exactly the spot already
            // targeted.
            if (contextOwner.IsInteractingWithHidingSpotForHiding() && contextOwner.CurrentHidingSpot != null && contextOwner.CurrentHidingSpot.gameObject == target)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        public override GameObject GetGoalTarget()
        {
            return target;
        }
    }
}
