using System;
using System.Collections.Generic;
using UnityEngine;

namespace AI
{
	public class GoalManager
	{
		List<Goal> availableGoals;
		Actor ownerContext;

		public GoalManager( Actor context )
		{
			availableGoals = new List<Goal> ();
			ownerContext = context;
		}

		public void UpdateGoalRelevances()
		{
			Debug.LogError( "UpdateGoalRelevances() is not implemented" );
		}

		public Goal FindMostRelevantGoal( bool recalculateGoalRelevance ) {
			return FindMostRelevantGoal( null, recalculateGoalRelevance );
		}

		/// <summary>
		/// Uses a strict &gt; starting from 0. Goals at zero or below are never picked, ties go to
		/// the earlier registered goal, and null is returned when none qualify. Without
		/// recalculation, the last stored relevances are used.
		/// </summary>
		public Goal FindMostRelevantGoal( Goal tryToResume, bool recalculateGoalRelevance )
		{
			Goal mostRelevantGoal = null;
			float maxRelevance = 0f;

			for (int i = 0; i < availableGoals.Count; ++i)
			{
				Goal goal = availableGoals [i];
				if (recalculateGoalRelevance) {
					goal.CalculateRelevance( (goal == tryToResume) );
				}
				float relevance = goal.GetRelevance();
				if (relevance > maxRelevance) {
					maxRelevance = relevance;
					mostRelevantGoal = goal;
				}
			}

			return mostRelevantGoal;
		}

		/// <summary>
		/// This registers the goal, which allows the actor to select it as a goal it can try to search
		/// plans for. Attempting to register a goal that is already registered will have no effect.
		/// </summary>
		/// <param name="goalName">Goal name, which corresponds to the class name.</param>
		public bool RegisterGoal( string goalName )
		{
			if( goalName != null ) {
			
				// The name resolves only to a class in the AI namespace inside Assembly-CSharp
				// with a public parameterless constructor. If that type is already registered, the
				// new instance is discarded and false is returned.
				Type goalType = Type.GetType( "AI." + goalName + ",Assembly-CSharp" );
				if(goalType != null)
				{
					Goal goal = Activator.CreateInstance( goalType ) as Goal;

					if( goal != null )
					{
						if( !availableGoals.Exists( registered => registered.GetType() == goalType ) ) {
							goal.Initialize( ownerContext );
							availableGoals.Add( goal );
							return true;
						}
					}
				}
			
			}

			return false;
		}
	}
}
