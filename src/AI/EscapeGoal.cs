/*
 * Makes an agent flee from a pursuer when it has no received command and gamepad mode is off.
 * CalculateRelevance requires pursuit, an expired escape cooldown, no hiding interaction and at
 * least one known influencer. ApplySatisfactionProperties then asks for the Escaped state against
 * the remembered pursuer.
 */
using UnityEngine;
using UnityEngine.Scripting;

namespace AI
{
    [Preserve]
    public class EscapeGoal : Goal
    {
        private GameObject       pursuer;

        public EscapeGoal()
        {}
        
        public override void Initialize()
        {
            base.Initialize();
            intrinsicRelevance = 1.2f;
        }
        
        public override void ApplySatisfactionProperties(ref WorldState worldState)
        {
            worldState.SetProperty(PROPERTY_KEY.Escaped, PROPERTY_TYPE.Variable, pursuer);
        }
        
        public override void CalculateRelevance()
        {
            if(!contextOwner.ReceivedCommand() && !InGameOptions.Instance.GamepadMode)
            {
                var isBeingPursued = contextOwner.GetIsBeingPursued();
                // The cooldown counts as expired only once it falls below Mathf.Epsilon, so any
                // remaining positive time blocks escaping.
                if (isBeingPursued && contextOwner.EscapeCooldownTimer < Mathf.Epsilon && !contextOwner.IsInteractingWithHidingSpotForHiding())
                {
                    if (contextOwner.GetInfluencee().GetNumberOfKnownInfluencers() > 0)
                    {
                        var pursuer = contextOwner.GetCurrentPerception().target;
                        // The pursuer field changes only when the perceived target is a threat.
                        // Otherwise it keeps its previous value, and relevance is still set to
                        // 1.2.
                        if (pursuer != null && contextOwner.IsTargetAThreat(pursuer))
                        {
                            this.pursuer = pursuer;
                        }
                        
                        relevance = intrinsicRelevance;
                    }
                    else
                    {
                        relevance = 0.0f;
                    }
                }
                else
                {
                    relevance = 0.0f;
                }
            }
            else
            {
                relevance = 0.0f;
            }
            
            
        }
        
    }
}
