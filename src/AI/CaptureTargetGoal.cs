/*
 * Rates how strongly the owner should pursue and capture the currently perceived actor.
 * CalculateRelevance requires all of the following: a prioritized owner, a perceived threat at
 * High awareness, a target not hiding in a known hiding spot, and a reachable path. Any failed
 * check sets relevance to zero. A passing target gets 12, or 9.5 if it is far away or reserved for
 * engagement by someone else. CreateNewPlanWhenReselected compares the pursuit action's target
 * with the current perception to decide whether the running plan is stale.
 */
using UnityEngine;
using UnityEngine.Scripting;

namespace AI {
    [Preserve]
    public class CaptureTargetGoal : Goal {
        /// <summary>
        /// Both values sit below the attack goal's 14 for non-player owners, so attack wins when
        /// both are relevant. A player's attack value of 7 is below both.
        /// </summary>
        const float highRelevance = 12f;
        const float lowRelevance = 9.5f;

        /// <summary>
        /// Only written when a target passes every check; when relevance falls to zero it keeps its
        /// previous value.
        /// </summary>
        GameObject target;

        public CaptureTargetGoal() : base() {
        }

        public override void Initialize() {
            base.Initialize();

            intrinsicRelevance = highRelevance;
        }

        public override void ApplySatisfactionProperties( ref WorldState worldState ) {
            worldState.SetProperty( PROPERTY_KEY.TargetCaptured, PROPERTY_TYPE.Variable, target );
        }

        public override void CalculateRelevance() {
            if( GoalUtil.GetIsPrioritized( contextOwner ) ) {
                Perception currentPerception = contextOwner.GetCurrentPerception();

                if( currentPerception.target != null ) {
                    Actor targetActor = currentPerception.target.GetComponent<Actor>();

                    if( targetActor != null ) {
                        if( contextOwner.IsTargetAThreat( targetActor ) ) {
                            AwarenessMgr awarenessMgr = contextOwner.AwarenessMgr;

                            // Don't pursue if we don't see them
                            bool hasHighAwareness = awarenessMgr != null ? awarenessMgr.GetObjectAwarenessLevel( currentPerception.target ) >= AwarenessLevel.High : false;

                            // A null AwarenessMgr makes hasHighAwareness false, so such an owner
                            // never rates capture above zero.
                            if( hasHighAwareness ) {
                                // Skip if the target is hiding and we know the hiding spot it is inside
                                bool isCellarDoorAndInsideHidingSpot = targetActor.IsInteractingWithHidingSpotForHiding() && contextOwner.GetCurrentPerception().hidingSpotWithTargetInside != null;

                                if( !isCellarDoorAndInsideHidingSpot ) {
                                    if( contextOwner.IsAbleToPathTo( currentPerception.target ) ) {
                                        // The target's AINode engagement reservation decides
                                        // between the two relevance values.
                                        var targetAINode = currentPerception.target.GetComponent<AINode>();

                                        // The target isn't reserved for engagement, or we hold a reservation on it.
                                        if( !targetAINode.IsReservedForEngagement() || targetAINode.HasAnyReservationBy( contextOwner ) ) {
                                            // Example: an unreserved target that is not far gets
                                            // 12. The same target gets 9.5 when it is far, or when
                                            // another actor holds its engagement reservation.
                                            relevance = contextOwner.TargetIsFarToPursue() ? lowRelevance : highRelevance;
                                        } else {
                                            relevance = lowRelevance;
                                        }

                                        target = currentPerception.target;
                                    } else {
                                        relevance = 0f;
                                    }
                                } else {
                                    relevance = 0f;
                                }
                            } else {
                                relevance = 0f;
                            }
                        } else {
                            relevance = 0f;
                        }
                    } else {
                        relevance = 0f;
                    }
                } else {
                    relevance = 0f;
                }
            } else {
                relevance = 0f;
            }
        }

        /// <summary>
        /// Reads TargetCaptured as a boolean; a missing property counts as not captured.
        /// </summary>
        public override bool IsFulfilled( WorldState state ) {
            bool result;

            WorldStateProperty property = state.GetProperty( PROPERTY_KEY.TargetCaptured );
            if( property != null ) {
                result = property.boolValue;
            } else {
                result = false;
            }

            return result;
        }

        /// <summary>
        /// A new plan is built in three cases: there is no pursuit action data, the path is invalid
        /// or missing, or the pursued target no longer matches the perceived one. Otherwise the
        /// running pursuit continues.
        /// </summary>
        public override bool CreateNewPlanWhenReselected() {
            bool result;
            PursuitActionData pursuitActionData = contextOwner.GetActionData<PursuitActionData>();
            if( pursuitActionData != null ) {
                // Only if we are pathing to a search spot that has been invalidated or we have no path at all with no relevant should we actually plan another target.
                if( contextOwner.GetTraversalStatus() == TraversalStatus.INVALID || contextOwner.GetTraversalStatus() == TraversalStatus.NO_PATH ) {
                    result = true;
                } else if( pursuitActionData.Target != contextOwner.GetCurrentPerception().target ) {
                    result = true;
                } else {
                    result = false;
                }
            } else {
                result = true;
            }

            return result;
        }
    }
}
