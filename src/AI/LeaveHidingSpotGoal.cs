/*
 * Takes the agent out of its hiding spot, either on a special command (relevance 6) or when its
 * hiding state is leaving or about to leave (float.MaxValue). OutOfHidingSpot set to true is the
 * goal state.
 */
using UnityEngine;

namespace AI
{
    public class LeaveHidingSpotGoal : Goal
    {
        private const float COMMANDED_RELEVANCE = 6.0f;
        
        public LeaveHidingSpotGoal() {}
        
        public override void ApplySatisfactionProperties(ref WorldState worldState)
        {
            worldState.SetProperty(PROPERTY_KEY.OutOfHidingSpot, PROPERTY_TYPE.Boolean, true);
        }

        public override void CalculateRelevance()
        {
            // The command is checked first, so a commanded agent scores 6 even if its hiding state
            // is already leaving.
            if (ReceivedLeaveHidingSpotCommand())
            {
                relevance = COMMANDED_RELEVANCE;
            }
            else if ( contextOwner.GetHidingSpotState() == Actor.HidingSpotState.LEAVING ||
                      contextOwner.GetHidingSpotState() == Actor.HidingSpotState.ABOUT_TO_LEAVE )
            {
                relevance = float.MaxValue;
            }
            else
            {
                relevance = 0.0f;
            }
        }

        private bool ReceivedLeaveHidingSpotCommand()
        {
            bool result = false;
            // Without input information, no command is reported.
            if (contextOwner.InputInformation != null)
            {
                result = contextOwner.InputInformation.HasReceivedSpecialCommand(PROPERTY_KEY.OutOfHidingSpot);
            }

            return result;
        }

        public override bool CreateNewPlanWhenReselected()
        {
            // Reselection never replans, so leaving continues on the current plan.
            return false;
        }
    }
}
