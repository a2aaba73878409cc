using UnityEngine;
using UnityEngine.Scripting;

namespace AI
{
	//Actions of this type are evaluated in parallel. This requires that all inside sub-actions can operate at the same time without
	//conflict

	[Preserve]
	class ActionCombination : ActionCompound
	{
		public ActionCombination()
		{
		}

		public override bool CanInterrupt(Actor context)
		{
			//For now, since they all run at the same time, even if only one can be interrupted we say they all can
			bool canInterrupt = false;
			// An empty list has no interruptible member, so an empty combination can never be
			// interrupted.
			for (Action a = SubActions; a != null; a = a.next)
			{
				if (a.CanInterrupt(context))
				{
					canInterrupt = true;
					break;
				}
			}

			return canInterrupt;
		}

		public override bool IsComplete(Actor context, WorldState goal)
		{
			//Every sub action must be completed for this action to be complete
			bool complete = true;
			// An empty list leaves complete true, so an empty combination counts as done at once.
			for (Action a = SubActions; a != null; a = a.next)
			{
				if (!a.IsComplete(context, goal))
				{
					complete = false;
					break;
				}
			}

			return complete;
		}

		public override void Execute(Actor context, WorldState goal)
		{
			for (Action a = SubActions; a != null; a = a.next)
			{
				// Already finished sub-actions are skipped, so each one runs only until it reports
				// complete while the others keep running.
				if (!a.IsComplete(context, goal))
				{
					a.Execute(context, goal);
				}
			}
		}
	}
}
