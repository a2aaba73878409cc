/*
 * Shared base for search goals: each subclass supplies GetRelevantTarget, and this class turns it
 * into a relevance, a remembered target and a resume flag. That flag later decides whether
 * reselection needs a new plan. The goal counts as fulfilled when the DisturbanceCleared property
 * carries the same target object.
 */
namespace AI {
    using UnityEngine;
    using UnityEngine.Scripting;

    [Preserve]
	public abstract class BaseSearchGoal : Goal {
		protected GameObject target;
		
		protected abstract GameObject GetRelevantTarget();
        protected bool canResumeWithoutRelevantTarget = true;
        protected bool resumedOnReselection = false;

        protected BaseSearchGoal() : base() {
        }

		public override void ApplySatisfactionProperties(ref WorldState worldState)
		{
			worldState.SetProperty( PROPERTY_KEY.DisturbanceCleared, PROPERTY_TYPE.Variable, target );
		}

        /// <summary>
        /// GoalManager passes true only for the goal it is trying to resume. In that case, with no
        /// fresh target, the previous target is kept at full relevance, as long as
        /// canResumeWithoutRelevantTarget stays set.
        /// </summary>
        public override void CalculateRelevance( bool checkForResume ) {
			if( GoalUtil.GetIsPrioritized( contextOwner ) ) {
				
				GameObject target = GetRelevantTarget();
				if( target != null ) {
					this.target = target;
					this.relevance = intrinsicRelevance;
					resumedOnReselection = false;
                } else if( checkForResume && canResumeWithoutRelevantTarget && this.target != null ) {
					this.relevance = intrinsicRelevance;
					resumedOnReselection = true;
				} else {
					this.target = null;
					this.relevance = 0f;
					resumedOnReselection = false;
				}
			} else {
				this.relevance = 0f;
				this.target = null;
				resumedOnReselection = false;
			}
		}

		public override bool IsFulfilled(WorldState state)
		{
			WorldStateProperty property = state.GetProperty( PROPERTY_KEY.DisturbanceCleared );
			bool dist_cleared_result = (property != null && property.contextualData == target);
			
			return dist_cleared_result;
		}

        public override bool CreateNewPlanWhenReselected() {
			// Only if we are pathing to a search spot that has been invalidated or we have
			// no path at all with no relevant target should we actually plan another target.
			if( contextOwner.GetTraversalStatus() == TraversalStatus.INVALID || contextOwner.GetTraversalStatus() == TraversalStatus.NO_PATH ) {
				return true;
			} else {
				// A freshly found target forces a new plan; a resumed one keeps the current plan.
				return !resumedOnReselection;
			}
		}
	}
}
