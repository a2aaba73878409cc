using UnityEngine;
using UnityEngine.Scripting;

namespace AI
{
    /// <summary>
    /// Plays out a capture struggle. Both actors of a grapple are made to replan when it starts,
    /// and each takes this goal for as long as it shares the grapple information.
    /// </summary>
    [Preserve]
    public class StruggleGoal : Goal
    {
        private GameObject target;

        public StruggleGoal()
        { }

        public override void Initialize()
        {
            base.Initialize();
            // Outranks escorting (16) and the escape window (20); only the unstoppable goals
            // (float.MaxValue) come first.
            intrinsicRelevance = 25f;
        }

        public override void ApplySatisfactionProperties(ref WorldState worldState)
        {
            worldState.SetProperty(PROPERTY_KEY.Struggle, PROPERTY_TYPE.Variable, target);
        }

        public override void CalculateRelevance()
        {
            GrappleInfo grapple = contextOwner.GrappleInformation;
            Actor other = grapple != null ? grapple.GetOtherActor(contextOwner) : null;

            if (other != null)
            {
                relevance = intrinsicRelevance;
                target    = other.gameObject;
            }
            else
            {
                relevance = 0f;
                target    = null;
            }
        }

        public override bool IsFulfilled(WorldState state)
        {
            WorldStateProperty property = state.GetProperty(PROPERTY_KEY.Struggle);
            return property != null && property.boolValue;
        }

        public override bool CreateNewPlanWhenReselected()
        {
            // The struggle runs to its end once started.
            return false;
        }

        public override GameObject GetGoalTarget()
        {
            return target;
        }
    }
}
