/*
 * Handles a commanded steal. From the perceived target, CalculateRelevance chooses between looting
 * (an unconscious actor or a dropped pickup) and pickpocketing a conscious actor the owner would
 * not attack on command. _isLooting decides which properties ApplySatisfactionProperties writes.
 * IsFulfilled accepts either TargetLooted or TargetPickpocketed, and OnSelected unequips any
 * equipped weapon first.
 */
using UnityEngine;
using UnityEngine.Scripting;

namespace AI
{
    [Preserve]
    public class LootTargetGoal : Goal
    {
        private GameObject   _targetObject;
        private Vector3 _targetPosition;
        /// <summary>
        /// True means loot (an unconscious actor or a pickup, with a position to reach); false
        /// means pickpocket a conscious actor.
        /// </summary>
        private bool         _isLooting;
        
        public LootTargetGoal()
        { }

        public override void Initialize()
        {
            base.Initialize();
            intrinsicRelevance = 6f;
        }

        public override void ApplySatisfactionProperties(ref WorldState worldState)
        {
            // Looting also requires reaching _targetPosition, while pickpocketing sets only the
            // target.
            if (_isLooting)
            {
                worldState.SetProperty(PROPERTY_KEY.TargetLooted, PROPERTY_TYPE.Variable, _targetObject);
                worldState.SetProperty(PROPERTY_KEY.AtTargetPosition, PROPERTY_TYPE.Vector3, _targetPosition);
            }
            else
            {
                worldState.SetProperty(PROPERTY_KEY.TargetPickpocketed, PROPERTY_TYPE.Variable, _targetObject);
            }
        }

        public override void CalculateRelevance()
        {
            if (contextOwner.ReceivedCommand())
            {
                Perception currentPerception = contextOwner.GetCurrentPerception();
                
                if (currentPerception.target != null)
                {
                    Actor chosenTarget = currentPerception.target.GetComponent<Actor>();

                    // if targeting an unconscious NPC or a non-disguised non-friend
                    if (chosenTarget != null)
                    {
                        if (chosenTarget.IsUnconscious() || !contextOwner.ShouldAttackTargetIfCommanded(chosenTarget))
                        {
                            // All three fields are cleared first, so a pickpocket choice carries
                            // no stale position or looting flag.
                            ResetProperties();

                            relevance = intrinsicRelevance;
                            _targetObject = currentPerception.target;
                            // Example: for an unconscious actor, _isLooting is true and the steal
                            // position is fetched. For a conscious actor that is not to be
                            // attacked, it is false and the position stays Vector3.zero.
                            _isLooting = chosenTarget.IsUnconscious();
                            if (_isLooting)
                            {
                                _targetPosition = chosenTarget.GetStealPosition(true);
                            }
                        }
                        else
                        {
                            // Branches that score 0 clear only _targetObject; _isLooting and
                            // _targetPosition keep their last values.
                            relevance = 0f;
                            _targetObject = null;
                        }
                    }
                    else
                    {
                        // Targets that are not actors fall back to the pickup under the input's
                        // single click, not the perceived object itself.
                        PickUpInventory lootDrop = contextOwner.InputInformation.SingleClick.gameObject != null ? contextOwner.InputInformation.SingleClick.gameObject.GetComponent<PickUpInventory>() : null;
                        if (lootDrop != null)
                        {
                            relevance = intrinsicRelevance;
                            _targetObject = lootDrop.gameObject;
                            _targetPosition = lootDrop.transform.position;
                            // This branch sets all three fields directly without calling
                            // ResetProperties.
                            _isLooting = true;
                        }
                        else
                        {
                            relevance = 0f;
                            _targetObject = null;
                        }                       

                    }
                }
                else
                {
                    relevance     = 0f;
                    _targetObject = null;
                }
            }
            else
            {
                relevance     = 0f;
                _targetObject = null;
            }
        }

        public override bool IsFulfilled(WorldState state)
        {
            bool pickpocketed;
            WorldStateProperty worldStateProperty = state.GetProperty(PROPERTY_KEY.TargetLooted);
            bool interacted = worldStateProperty != null ? worldStateProperty.boolValue : false;

            // The pickpocket property is read only when looting is not already satisfied.
            if (!interacted)
            {
                worldStateProperty = state.GetProperty(PROPERTY_KEY.TargetPickpocketed);
                pickpocketed = worldStateProperty != null ? worldStateProperty.boolValue : false;
            }
            else
            {
                pickpocketed = false;
            }

            return interacted || pickpocketed;
        }

        public override GameObject GetGoalTarget()
        {
            return _targetObject;
        }
          
        private void ResetProperties()
        {
            _targetObject   = null;
            _targetPosition = Vector3.zero;
            _isLooting      = false;
        }
        
        public override void OnSelected()
        {
            if (contextOwner.EquippedWeapon != null)
            {
                contextOwner.ForceWeaponsUnequipped();
                // This flag records that the goal forced the unequip; it is set only when a weapon
                // was equipped.
                contextOwner.ForcedUnequipForSteal = true;
            }
        }
    }

}
