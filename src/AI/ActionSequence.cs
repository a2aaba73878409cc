using UnityEngine;
using UnityEngine.Scripting;

namespace AI
{
	//This action allows you to create a sequence of sub actions that will each run to completion before continuing
	//onto the next sub action until all are done

	[Preserve]
	class ActionSequence : ActionCompound
	{
		public ActionSequence()
		{

		}

		public override bool CanInterrupt(Actor context)
		{
			bool canInterrupt = false;
			// Only the sub-action now running decides whether the whole sequence can be
			// interrupted.
			if (SubActions != null)
			{
				canInterrupt = SubActions.CanInterrupt(context);
			}

			return canInterrupt;
		}

		public override bool IsComplete(Actor context, WorldState goal)
		{
			//When the list of sub actions is exhausted, we are done
			bool complete = SubActions == null;
			return complete;
		}

		public override void Execute(Actor context, WorldState goal)
		{
			//Execute a single sub action in the series until the last is done at which point we are complete
			if (SubActions != null)
			{
				SubActions.Execute(context, goal);
				// Completion is checked straight after executing, so the next sub-action starts on
				// the following call, never in the same one.
				if (SubActions.IsComplete(context, goal))
				{
					// The head is dropped as it finishes, so the list is used up and cannot be
					// replayed.
					SubActions = SubActions.next;
				}
			}
		}
	}
}
