/*
 * Makes an escortable agent follow its captor. While IsEscortable holds, relevance is 10 and the
 * captor's GameObject becomes the TargetFollowed goal state; otherwise relevance is 0 and the
 * target is cleared.
 */
using UnityEngine;
using UnityEngine.Scripting;

namespace AI
{
    [Preserve]
    public class GoToConfinementGoal : Goal
    {
        private GameObject target;

        public GoToConfinementGoal()
        { }

        public override void Initialize()
        {
            base.Initialize();
            intrinsicRelevance = 10f;
        }

        public override void ApplySatisfactionProperties(ref WorldState worldState)
        {
            worldState.SetProperty(PROPERTY_KEY.TargetFollowed, PROPERTY_TYPE.Variable, target);
        }

        public override void CalculateRelevance()
        {
            if (contextOwner.IsEscortable())
            {
                relevance = intrinsicRelevance;
                // Captor is read only in this branch, after IsEscortable has returned true.
                target = contextOwner.Captor.gameObject;
            }
            else
            {
                relevance = 0f;
                target = null;
            }
        }

        public override bool IsFulfilled(WorldState state)
        {
            WorldStateProperty worldStateProperty = state.GetProperty(PROPERTY_KEY.TargetFollowed);
            bool result;

            // A missing TargetFollowed property counts as not yet following.
            if (worldStateProperty != null)
            {
                result = worldStateProperty.boolValue;
            }
            else
            {
                result = false;
            }

            return result;
        }

        public override bool CreateNewPlanWhenReselected()
        {
            // Reselection never replans, so following continues under the current plan.
            return false;
        }
    }
}
