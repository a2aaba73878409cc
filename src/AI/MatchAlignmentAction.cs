/*
 * Turns an actor to face the forward of the first engagement alignment node on a target object.
 * Planning binds the target through the AlignedToTarget property, and the action is usable only
 * when that property carries an object. Activate and Execute request the heading again on each
 * call, while IsComplete tests it with a looser angle.
 */
using UnityEngine;
using UnityEngine.Scripting;

namespace AI
{
	[Preserve]
	public class MatchAlignmentAction : Action
	{
		/// <summary>
		/// The requested tolerance is tighter than the completion test, so a turn that stops at its
		/// own tolerance still counts as aligned: a turn that stops 3 degrees off passes the
		/// 4-degree test.
		/// </summary>
		private const float requestAlignmentAngle = 3f;
		private const float testAlignmentAngle = 4f;

		public MatchAlignmentAction() : base()
		{
			id = ActionID.AlignedToTarget;
			priority = 1;
			canInterrupt = false;
		}

		public override bool IsValid(Actor context)
		{
			return true;
		}

		public override void Initialize()
		{
			base.Initialize();

			preConditions.SetProperty(PROPERTY_KEY.AtTargetPosition, PROPERTY_TYPE.Variable, PROPERTY_KEY.AlignedToTarget);
			effects.SetProperty(PROPERTY_KEY.AlignedToTarget, PROPERTY_TYPE.Variable, PROPERTY_KEY.AlignedToTarget);
		}

		public override bool ValidateContextPreconditions(Actor context, WorldState goal)
		{
			WorldStateProperty targetAlignmentProperty = goal.GetProperty(PROPERTY_KEY.AlignedToTarget);

			// Guards the other methods, which read contextualData without null checks.
			return (targetAlignmentProperty != null && targetAlignmentProperty.contextualData != null);
		}

		public override bool IsComplete(Actor context, WorldState goal)
		{
			GameObject alignToTarget = goal.GetProperty(PROPERTY_KEY.AlignedToTarget).contextualData;
			AlignmentNode align = AINode.GetFirstEngagementAlignment(alignToTarget);

			return context.IsFacingHeading(align.forward, testAlignmentAngle);
		}

		public override void Activate(Actor context, WorldState goal)
		{
			GameObject alignToTarget = goal.GetProperty(PROPERTY_KEY.AlignedToTarget).contextualData;
			AlignmentNode align = AINode.GetFirstEngagementAlignment(alignToTarget);

			context.SetRequestedHeading(align.forward, true, requestAlignmentAngle);
		}

		public override void Execute(Actor context, WorldState goal)
		{
			GameObject alignToTarget = goal.GetProperty(PROPERTY_KEY.AlignedToTarget).contextualData;
			AlignmentNode align = AINode.GetFirstEngagementAlignment(alignToTarget);

			context.SetRequestedHeading(align.forward, true, requestAlignmentAngle);
		}

		public override void Deactivate(Actor context, WorldState goal)
		{
			base.Deactivate(context, goal);
		}
	}
}
