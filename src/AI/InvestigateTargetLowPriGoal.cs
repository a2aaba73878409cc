using UnityEngine;
using UnityEngine.Scripting;

namespace AI
{
    [Preserve]
    /// <summary>
    /// This goal selects a waypoint near the last increase position of a threatening target as its target. If the
    /// combatant is only slightly aware of the target, the goal is satisfied by investigating it as a disturbance
    /// (the DisturbanceExists property). Otherwise the goal cancels itself once the target is perceived again and
    /// has moved far away from the investigated position.
    /// </summary>
    public class InvestigateTargetLowPriGoal : BaseSearchGoal
    {
        private float timeSinceLastReevaluation;
        private GameObject investigationTarget;
        /// <summary>
        /// True while the goal is satisfied as a disturbance check. While it is true, ShouldCancel
        /// never cancels.
        /// </summary>
        private bool lookAtVers;

        public InvestigateTargetLowPriGoal()
        { }

        public override void Initialize()
        {
            base.Initialize();

            intrinsicRelevance = 7;
        }

        public override void ApplySatisfactionProperties(ref WorldState worldState)
        {
            // Low awareness together with a suspicion stage below local search turns this into a
            // disturbance check of the target itself.
            if (contextOwner.AwarenessMgr != null && 
                contextOwner.AwarenessMgr.GetObjectAwarenessLevel(investigationTarget) <= AwarenessLevel.Low &&
                contextOwner.SuspicionGauge != null && 
                contextOwner.SuspicionGauge.CurrentSuspicionStage < SuspicionGauge.SuspicionStage.LOCAL_SEARCH_BEHAVIOR)
            {
                worldState.SetProperty(PROPERTY_KEY.DisturbanceExists, PROPERTY_TYPE.Variable, investigationTarget);
                lookAtVers = true;
            }
            else
            {
                base.ApplySatisfactionProperties(ref worldState);
                lookAtVers = false;
            }
        }

        protected override GameObject GetRelevantTarget()
        {
            GameObject target = null;
            Perception currentPerception = contextOwner.GetCurrentPerception();
            if (currentPerception.target != null && contextOwner.IsTargetAThreat(currentPerception.target))
            {
                TargetAwarenessRating tar = contextOwner.AwarenessMgr.GetTargetAwarenessRating(currentPerception.target);
                if (tar != null && tar.CurrentAwarenessLevel >= AwarenessLevel.Med)
                {
                    // Aims at a waypoint near where awareness last rose, not at the target itself.
                    Waypoint wp = Waypoint.LocateNearWaypoint(tar.LastIncreasePosition);
                    if (contextOwner.IsAbleToPathTo(wp))
                    {
                        target = wp.gameObject;
                        
                        // Used for satisfaction and cancellation. It is updated only when a
                        // reachable waypoint is found.
                        investigationTarget = currentPerception.target;
                    }
                }
            }

            return target;
        }

        public override bool CreateNewPlanWhenReselected()
        {
            bool result;
            // The base decision comes first. Otherwise it replans only while the perceived target
            // is at least SUSPECTED.
            if (base.CreateNewPlanWhenReselected())
            {
                result = true;
            }
            else
            {
                Perception currentPerception = contextOwner.GetCurrentPerception();
                if (currentPerception.target != null)
                {
                    TargetAwarenessRating tar = contextOwner.AwarenessMgr.GetTargetAwarenessRating(currentPerception.target);
                    result = tar != null && tar.CurrentAwarenessLevel >= AwarenessLevel.Med;
                }
                else
                {
                    result = false;
                }
            }

            return result;
        }

        public override bool IsStillRelevant()
        {
            return !ShouldCancel();
        }

        private bool ShouldCancel()
        {
            // Accumulates on every call, early returns included, so after a long wait the next
            // distance check runs at once.
            timeSinceLastReevaluation += Time.deltaTime;
            
            if (investigationTarget == null)
            {
                // There is nothing left to investigate.
                return true;
            }
            
            if (lookAtVers)
            {
                return false;
            }

            var currentPerception = contextOwner.GetCurrentPerception();
            
            // if we have perceived something new don't cancel
            
            if (currentPerception.target != investigationTarget)
            {
                return false;
            }
            
            
            var otherTargetRating   = contextOwner.AwarenessMgr.GetTargetAwarenessRating(investigationTarget);

            // if we are seeing the investigation target don't cancel
            
            if (otherTargetRating == null || otherTargetRating.CurrentAwarenessLevel <= AwarenessLevel.None)
            {
                return false;
            }

            if (timeSinceLastReevaluation < 1.6f) // only reconsider the relevance every 1.6 seconds
            {
                return false;
            }

            // Reset only when the distance checks actually run.
            timeSinceLastReevaluation = 0f;
            
            // Between 1.5 and 5.5, the navmesh line test below decides.
            float diffToLastIncreasePosition = MathAux.SqrMagnitudeIgnoreY(
                otherTargetRating.LastIncreasePosition - target.transform.position);

            // close to last increase position, don't cancel
            
            if (diffToLastIncreasePosition < 1.5f)
            {
                return false;
            }

            // really far away, cancel

            if (diffToLastIncreasePosition > 5.5f)
            {
                return true;
            }

            // if there is still a direct path left to the interest of the combatant, don't cancel
            
            NavMeshHit hit;
            // NavMesh.Raycast returns true when a navmesh edge blocks the line, so false means an
            // unobstructed straight path.
            if (!NavMesh.Raycast(target.transform.position, otherTargetRating.LastIncreasePosition, out hit, RepubliqueNavmesh.AllNavigableLayers))
            {
                return false;
            }

            return true;
        }

        public override void OnSelected()
        {
            base.OnSelected();
            // Restarts the 1.6 second window each time the goal is chosen.
            timeSinceLastReevaluation = 0f;
        }
        
    }
}
