using UnityEngine;
using UnityEngine.Scripting;

namespace AI
{
	/// <summary>
	/// A relevance of zero or less means GoalManager never selects the goal.
	/// </summary>
	[Preserve]
	public abstract class Goal 
	{
		protected Actor contextOwner;
		bool interuptable;
		protected float relevance;
		protected float intrinsicRelevance;
		public abstract void ApplySatisfactionProperties (ref WorldState worldState);

		/// <summary>
		/// The context is stored before the override runs, so Initialize overrides can use
		/// contextOwner.
		/// </summary>
		public void Initialize(Actor context)
		{
			contextOwner = context;

			Initialize();
		}

		/// <summary>
		/// Override this to initialize your component. This will start automatically
		/// </summary>
		public virtual void Initialize()
		{

		}

		public virtual bool IsFulfilled(WorldState state)
		{
			return false;
		}

		/// <summary>
		/// By default the resume flag is dropped, so goals that override only the parameterless
		/// version never resume.
		/// </summary>
		public virtual void CalculateRelevance( bool tryToResume ) {
			CalculateRelevance();
		}

		public virtual void CalculateRelevance()
		{

		}

		public float GetRelevance()
		{
			return relevance;
		}

		public virtual bool IsStillRelevant()
		{
			return true;
		}

		/// <summary>
		/// Use this to do something when a goal has been selected by a goal driven actor
		/// </summary>
		public virtual void OnSelected()
		{

		}

		/// <summary>
		/// Use this to do something when a goal has been exited by a goal driven actor
		/// </summary>
		public virtual void OnExited ()
		{

		}

		public virtual void OnCompleted()
		{

		}

        public virtual GameObject GetGoalTarget() { return null; }

        public virtual bool CreateNewPlanWhenReselected() { return true; }
    }
}
