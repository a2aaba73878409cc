/*
 * Hands the agent to direct player input while that input is enabled. Relevance is 1.4 in gamepad
 * mode and -1 otherwise, raised to 20 during an escort escape window; selection inside that window
 * starts the escape.
 */
using UnityEngine;
using UnityEngine.Scripting;

namespace AI
{
    [Preserve]
    public class OnPlayerControlGoal : Goal
    {
        public OnPlayerControlGoal()
        { }

        public override void Initialize()
        {
            if (InGameOptions.Instance.GamepadMode)
            {
                intrinsicRelevance = 1.4f;
            }
            else
            {
                // Outside gamepad mode the score is negative, below the 0 that disabled input
                // gives.
                intrinsicRelevance = -1f;
            }
        }

        public override void ApplySatisfactionProperties(ref WorldState worldState)
        {
            worldState.SetProperty(PROPERTY_KEY.OnPlayerControl, PROPERTY_TYPE.Boolean, true);
        }

        public override void CalculateRelevance()
        {
            if (AbcController.Instance != null && AbcController.Instance.IsHopeInputEnabled())
            {
                // Example: with input enabled in gamepad mode, relevance is 20 inside the escape
                // window and 1.4 outside it.
                relevance = contextOwner.IsInEscortEscapeWindow() ? 20f : intrinsicRelevance;
            }
            else
            {
                relevance = 0f;
            }
        }

        public override void OnSelected()
        {
            if (contextOwner.IsInEscortEscapeWindow())
            {
                contextOwner.StartEscapeEscort();
            }
        }
    }
}
