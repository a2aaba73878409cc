/*
 * Fallback idle behaviour scoring 1, raised to 13.5 while the owner's captive is unconscious and
 * not confined. The Idling flag is the goal state, and auto cover movement is switched on while
 * the goal is selected.
 */
using UnityEngine;
using UnityEngine.Scripting;

namespace AI
{
    [Preserve]
    public class IdleGoal : Goal
    {
        private const float normalRelevance = 1f;
        private const float highRelevance   = 13.5f;

        public IdleGoal()
        { }

        public override void Initialize()
        {
            base.Initialize();
            intrinsicRelevance = normalRelevance;
        }

        public override void ApplySatisfactionProperties(ref WorldState worldState)
        {
            worldState.SetProperty(PROPERTY_KEY.Idling, PROPERTY_TYPE.Boolean, true);
        }

        public override void CalculateRelevance()
        {           
            // With no context owner, relevance keeps whatever value it had before.
            if (contextOwner != null)
            {
                Actor captive = contextOwner.Captive;
                if (captive != null && captive.IsUnconscious() && !captive.IsConfined())
                {
                    relevance = highRelevance;
                }
                else
                {
                    relevance = normalRelevance;
                }
            }
        }
        
        public override bool IsFulfilled(WorldState state)
        {
            WorldStateProperty worldStateProperty = state.GetProperty(PROPERTY_KEY.Idling);
            bool result;

            // A missing Idling property counts as not fulfilled.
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

        public override void OnSelected()
        {
            // This is turned on here and off in OnExited, so it is enabled only while this goal is
            // selected.
            contextOwner.AIEnableAutoCoverMovement = true;
        }

        public override void OnExited()
        {
            contextOwner.AIEnableAutoCoverMovement = false;
        }
    }
}
