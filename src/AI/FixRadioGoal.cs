/*
 * Scores 8.5 while the owner reports its radio as hacked and 0 otherwise, with FixedRadio set to
 * true as the goal state.
 */
using UnityEngine;
using UnityEngine.Scripting;

namespace AI
{
    [Preserve]
    public class FixRadioGoal : Goal
    {
        public FixRadioGoal()
        { }

        public override void Initialize()
        {
            base.Initialize();
            intrinsicRelevance = 8.5f;
        }

        public override void ApplySatisfactionProperties(ref WorldState worldState)
        {
            worldState.SetProperty(PROPERTY_KEY.FixedRadio, PROPERTY_TYPE.Boolean, true);
        }

        public override void CalculateRelevance()
        {
            if (GetIsRelevantByDelay())
            {
                relevance = intrinsicRelevance;
            }
            else
            {
                relevance = 0f;
            }
        }

        private bool GetIsRelevantByDelay()
        {
            // Reads IsRadioHacked directly at the moment of evaluation; no delay or timer is
            // applied here.
            return contextOwner.IsRadioHacked();
        }
    }
}
