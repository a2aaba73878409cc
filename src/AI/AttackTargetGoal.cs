/*
 * Decides whether the owning actor should attack something, and which object that is.
 * CalculateRelevance is reached through the base Goal's CalculateRelevance(bool) when GoalManager
 * recalculates. It tests four conditions in a fixed order and either gives the goal its intrinsic
 * relevance with a target, or clears both. GoalManager only picks a goal whose relevance is above
 * zero. The chosen target is written into the planner's desired world state and returned by
 * GetGoalTarget, and throw weapons add a cooldown and a position check to the perception-driven
 * path.
 */
using UnityEngine;
using UnityEngine.Scripting;

namespace AI
{
	[Preserve]
	public class AttackTargetGoal : Goal 
	{
		UnityEngine.GameObject target;
		//This vector is used to derive the direction the target will be from whereever target's current position is.
		Vector3 targetPosition;

        public AttackTargetGoal() : base() {
        }

        public override void Initialize() {
            base.Initialize();
            // A player-controlled owner rates this goal at 7 and any other owner at 14. For a
            // non-player it therefore outranks the capture goal's 12, while for a player it loses
            // to capture even at capture's low value of 9.5.
            intrinsicRelevance = contextOwner.IsPlayer() ? 7 : 14;
        }

        public override void ApplySatisfactionProperties (ref WorldState worldState)
		{
			// When no target was picked, the world state is left unchanged.
			if( target != null ) {
				worldState.SetProperty( PROPERTY_KEY.AttackExecuted, PROPERTY_TYPE.Variable, target );
			}
		}

		public override void CalculateRelevance()
		{
			Perception currentPerception = contextOwner.GetCurrentPerception();
            GameObject perceptionTarget = currentPerception.target;

            // An attack already in progress keeps its own attack target, whatever is perceived
            // now.
            if (contextOwner.GetAttackingStatus() == AttackingStatus.ACTIVELY_ATTACKING) {
                relevance = intrinsicRelevance;
                target = contextOwner.GetAttackTarget();
            
            } else if (IsRelevantByCommand(perceptionTarget)) {
                relevance = intrinsicRelevance;
                target = perceptionTarget;
            
            } else if (contextOwner.AttackFromHidingTarget != null) {
                relevance = intrinsicRelevance;
                target = contextOwner.AttackFromHidingTarget.gameObject;
            
            } else if (contextOwner.CanAttackWithoutCommands() && IsRelevantByPerception(perceptionTarget)) {


                relevance = intrinsicRelevance;
                target = perceptionTarget;

            } else 
            {
                // Clearing target makes GetGoalTarget return null and stops
                // ApplySatisfactionProperties from writing a property.
                relevance = 0f;
                target = null;
            }
		}



        private bool IsRelevantByCommand(GameObject perceptionTarget) {
            if (contextOwner.ReceivedCommand()) {

                if (contextOwner.ShouldAttackIfCommanded) {
                    Actor actorTarget = (perceptionTarget != null) ? perceptionTarget.GetComponent<Actor>() : null;
                    return contextOwner.ShouldAttackTargetIfCommanded( actorTarget );
                }
            }
            return false;
        }



        /// <summary>
        /// All three checks must pass, in order. For a weapon that is not thrown, the timing and
        /// position checks both pass.
        /// </summary>
        private bool IsRelevantByPerception(GameObject perceptionTarget) {
            Actor targetActor = (perceptionTarget != null) ? perceptionTarget.GetComponent<Actor>() : null; 
            if (IsRelevantByPerception_IsTargetRelevant( targetActor )) {
                if (IsRelevantByPerception_IsTimingRelevant()) {
                    return IsRelevantByPerception_IsPositionRelevant( targetActor );
                }
            }
            return false;
        }



        private bool IsRelevantByPerception_IsTargetRelevant(Actor targetActor) {
            if (targetActor != null) {
                
                if( contextOwner.IsTargetAThreat( targetActor ) ) {

                    if( GoalUtil.AwareOfTarget( contextOwner, targetActor.gameObject, AwarenessLevel.High ) ) {

						if( !targetActor.IsLosingCaptureStruggle() ) {
							return true;
						}
					}
				}
			}
			return false;
		}



		private bool IsRelevantByPerception_IsTimingRelevant() {
			if (contextOwner.EquippedWeapon.GetAnimationType() == Weapon.AnimationType.Throw) {
				// With a minimum of 3 seconds and 2 seconds since the last attack use, the throw
				// is not yet allowed. A minimum of zero or less removes the wait.
				if (contextOwner.MinTimeBetweenThrows > 0f) {
					float timeSince = contextOwner.GetTimeSinceLastUse((int)ActionID.Attack);
					return (timeSince >= contextOwner.MinTimeBetweenThrows);
				} else {
					return true;							
				}
			} else {
				return true;
			}
		}



		private bool IsRelevantByPerception_IsPositionRelevant(Actor targetActor) {
			if (contextOwner.EquippedWeapon.GetAnimationType() == Weapon.AnimationType.Throw) {
				return contextOwner.CheckInPositionToThrowGrenade(targetActor, contextOwner.EquippedWeapon.RangeSqr);
			} else {
				return true;
			}
		}



		/// <summary>
		/// Reads AttackExecuted as a boolean; a missing property counts as not fulfilled.
		/// </summary>
		public override bool IsFulfilled(WorldState state)
		{
			WorldStateProperty property = state.GetProperty(PROPERTY_KEY.AttackExecuted);
			return ( property != null && property.boolValue );
		}

		public override GameObject GetGoalTarget()
		{
			return target;
		}

		public override void OnSelected() {
			contextOwner.ForcedUnequipForSteal = false;
		}

        /// <summary>
        /// Returning false lets an ongoing attack keep its current plan when this goal wins again.
        /// </summary>
        public override bool CreateNewPlanWhenReselected() { 
			// We'll keep the plan if we are still attack ACTIVELY_ATTACKING with the target.
			return ( contextOwner.GetAttackingStatus() != AttackingStatus.ACTIVELY_ATTACKING ); 
		}
	}
}
