/*
 * Makes an owner that reports itself incapacitated pursue a goal satisfied by a world state with
 * Incapacitated set true, and gives the goal zero relevance otherwise.
 */
using UnityEngine;

namespace AI
{
	[UnityEngine.Scripting.Preserve]
	public class IncapacitatedGoal : Goal
	{
		public IncapacitatedGoal() : base(){}

		public override void Initialize()
		{
			base.Initialize();
			// MaxValue means no finite relevance of another goal can exceed this one while the
			// owner is incapacitated.
			intrinsicRelevance = float.MaxValue;
		}
		
		public override void ApplySatisfactionProperties(ref WorldState worldState)
		{
			worldState.SetProperty(PROPERTY_KEY.Incapacitated, PROPERTY_TYPE.Boolean, true);
		}
		
		public override void CalculateRelevance()
		{
			if(contextOwner.IsIncapacitated())
			{
				relevance = intrinsicRelevance;
			}
			else
			{
				relevance = 0f;
			}
		}
		
		public override bool IsFulfilled(WorldState state)
		{
			WorldStateProperty property = state.GetProperty(PROPERTY_KEY.Incapacitated);
			return (property != null && property.boolValue == true);
		}
		
		public override bool CreateNewPlanWhenReselected()
		{
			return false;
		}
	}
}
