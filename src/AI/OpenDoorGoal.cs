/*
 * Opens a door the player has commanded. For a player owner with a received command, a perceived
 * object carrying a DoorCollider whose door is interactable gives relevance 3, and that door
 * becomes the DoorOpened goal state.
 */
using UnityEngine;
using UnityEngine.Scripting;

namespace AI
{
    [Preserve]
    public class OpenDoorGoal : Goal
    {
        private GameObject target;

        public OpenDoorGoal()
        { }

        public override void Initialize()
        {
            base.Initialize();
            intrinsicRelevance = 3f;
        }

        public override void ApplySatisfactionProperties(ref WorldState worldState)
        {
            worldState.SetProperty(PROPERTY_KEY.DoorOpened, PROPERTY_TYPE.Variable, target);
        }

        public override void CalculateRelevance()
        {
            // Non-player owners and owners without a command always score 0; target is not cleared
            // in any branch that scores 0.
            if (contextOwner.IsPlayer() && contextOwner.ReceivedCommand())
            {
                GameObject potentialTarget = contextOwner.GetCurrentPerception().target;
                if (potentialTarget != null)
                {
                    // The perceived object is the collider; the goal targets the door it
                    // references, not the collider's own object.
                    var doorCollider = potentialTarget.GetComponent<DoorCollider>();
                    if (doorCollider != null)
                    {
                        if (doorCollider.DoorReference != null)
                        {
                            if (doorCollider.DoorReference.IsInteractable)
                            {
                                target    = doorCollider.DoorReference.gameObject;
                                relevance = intrinsicRelevance;
                            }
                            else
                            {
                                // target is left unchanged here, so it still holds the last door
                                // chosen.
                                relevance = 0f;
                            }
                        }
                        else
                        {
                            relevance = 0f;
                            // A collider without a door reference is logged as an error, with the
                            // collider as context, and the goal scores 0.
                            Debug.LogError("[OpenDoorGoal] Target door collider has no door reference.", doorCollider);
                        }
                    }
                    else
                    {
                        relevance = 0f;
                    }
                }
                else
                {
                    relevance = 0f;
                }
            }
            else
            {
                relevance = 0f;
            }
        }
    }
}
