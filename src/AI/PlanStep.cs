/*
 * Pairs an action with the world state for one step of a plan.
 */
using UnityEngine;

namespace AI
{
	public class PlanStep
	{
		public WorldState worldState;
		public Action action;

		public PlanStep()
		{
		}
	}
}
