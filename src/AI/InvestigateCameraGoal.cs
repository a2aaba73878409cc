/*
 * Search goal with relevance 6.8 that targets the currently perceived object only if it carries a
 * BioCamAI component, and otherwise returns no target.
 */
using UnityEngine;

namespace AI
{
	[UnityEngine.Scripting.Preserve]
	public class    InvestigateCameraGoal : BaseSearchGoal
	{
		public InvestigateCameraGoal() : base(){}
		
		public override void Initialize()
		{
			base.Initialize();
			intrinsicRelevance = 6.8f;
		}

		protected override GameObject GetRelevantTarget()
		{
			Perception p = contextOwner.GetCurrentPerception();
			if(p.target != null && p.target.GetComponent<BioCamSystem.BioCamAI>() != null)
			{
				return p.target;
			}
			else
			{
				return null;
			}
		}
	}
}
