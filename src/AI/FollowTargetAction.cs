using UnityEngine;
using UnityEngine.Scripting;
using System;

namespace AI
{
	/// <summary>
	/// Follows the object stored in TargetFollowed. Start, update and end each do nothing when that
	/// property is absent.
	/// </summary>
	[Preserve]
	public class FollowTargetAction : Action 
	{
		public FollowTargetAction() : base()
		{
			id = ActionID.FollowTarget;
			priority = 1.0f;
			canInterrupt = false;
			baseCost = 0.0f;

            precedence = 1.0f;
        }

		public override void Initialize()
		{
			effects.SetProperty(PROPERTY_KEY.TargetFollowed, PROPERTY_TYPE.Variable, PROPERTY_KEY.TargetFollowed);
		}
		
		public override bool IsValid (Actor context)
		{
			return true;
		}

		public override bool IsComplete (Actor context, WorldState goal)
		{
			bool followComplete = context.IsFollowComplete();
			return followComplete;
		}
		
		public override void Activate(Actor context, WorldState goal)
		{
			WorldStateProperty followtargetprop = goal.GetProperty(PROPERTY_KEY.TargetFollowed);
			if (followtargetprop != null)
			{
				context.FollowStart(followtargetprop.contextualData);
			}
		}
		
		public override void Execute(Actor context, WorldState goal)
		{
			WorldStateProperty followtargetprop = goal.GetProperty(PROPERTY_KEY.TargetFollowed);
			if (followtargetprop != null)
			{
				context.FollowUpdate(followtargetprop.contextualData);
			}
		}

		public override void Deactivate(Actor context, WorldState goal)
		{
			WorldStateProperty followtargetprop = goal.GetProperty(PROPERTY_KEY.TargetFollowed);
			if (followtargetprop != null)
			{
				context.FollowEnd(followtargetprop.contextualData);
			}

			base.Deactivate(context, goal);			
			// Movement is completed after base.Deactivate so the actor stops once following ends.
			context.CompleteMovement();			
		}

        /// <summary>
        /// Requires context.Captor to be set. It is dereferenced with no check during planning.
        /// </summary>
        public override void ApplyPreconditions(Actor context, WorldState worldStateGoal)
        {
            // An actor hiding in a spot must get out of it first.
            if (context.IsInteractingWithHidingSpotForHiding())
            {
                worldStateGoal.SetProperty(PROPERTY_KEY.OutOfHidingSpot, PROPERTY_TYPE.Boolean, true);
            }

            // the actor needs to be added as a follower to the leader so that the actor knows how many followers were running in this state
            context.Captor.AddFollower(context);
            // this flag allows whatever action calls GotoTargetAction to request it to respect the leader's waiting state as well
            context.NeedsLeaderToWait = true;
        }
    }
}
