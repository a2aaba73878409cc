/*
 * Plays a startled animation and turns the actor toward a clear forward heading, running through
 * the animate base action's play-and-confirm flow. Activate fills the per-actor animate data with
 * a bool parameter and a tag confirmation, then hands off to the base class. The confirmed and
 * completed hooks bracket the actor's look-around state. On deactivation, the disturbance object
 * recorded in the goal is cleared as an investigation target.
 */
using UnityEngine;
using UnityEngine.Scripting;

namespace AI
{
	[Preserve]
	public class LookAroundAction : AnimateBaseAction
	{
		public LookAroundAction() : base()
		{
			id = ActionID.LookAround;
			priority = 1;
			canInterrupt = false;
		}

		public override bool IsValid(Actor context)
		{
			return true;
		}

		public override void Initialize()
		{
			// Requires the actor to be at the target position, given as a Variable-typed reference
			// to the DisturbanceCleared key.
			preConditions.SetProperty(PROPERTY_KEY.AtTargetPosition, PROPERTY_TYPE.Variable, PROPERTY_KEY.DisturbanceCleared);
			effects.SetProperty(PROPERTY_KEY.DisturbanceCleared, PROPERTY_TYPE.Boolean, true);
		}

		public override void Activate(Actor context, WorldState goal)
		{
			AnimateBaseActionData data = GetAnimateData(context);
			data.PlayType = AnimParameterType.Bool;
			data.ParameterHash = AnimHashes.startled;
			data.ConfirmationType = AnimConfirmationType.Tag;
			data.TagHash = AnimHashes.startled;
			// The heading is computed before base.Activate, so the turn is requested as the
			// animation starts; 1.25f is passed alongside the capsule radius to the clear-forward
			// search.
			Vector3 alternateHeading = SpaceFinder.AttemptToFindClearForward(context.transform.position, context.transform.forward, context.GetCapsuleRadius(), 1.25f);
			context.SetRequestedHeading(alternateHeading, true);

			base.Activate(context, goal);
		}

		/// <summary>
		/// Casts 1.5 units forward from the capsule's top sphere center against the sight-blocking
		/// layers; true means something lies within that distance.
		/// </summary>
		private bool CheckForObstructedView(Actor context)
		{
			Vector3 globalCapsuleCenter = context.ColliderData.GetTopSphereCenterWorld();
			return Physics.Raycast(globalCapsuleCenter, context.transform.forward, 1.5f, RepubliqueCollision.BlockActorSightLayers);
		}

		protected override void ConfirmedAnimation(Actor context, WorldState goal)
		{
			context.BeginLookAround();
		}
		
		protected override void OnAnimationComplete(Actor context, AnimateBaseActionData data)
		{
			context.CompleteLookAround();
		}

		public override void Deactivate(Actor context, WorldState goal)
		{
			WorldStateProperty disturbancePositionProperty = goal.GetProperty(PROPERTY_KEY.DisturbanceCleared);
			// Both checks are needed because the goal may lack the property or carry no object for
			// it, and then nothing is cleared.
			if (disturbancePositionProperty != null && disturbancePositionProperty.contextualData != null)
			{
				context.ClearInvestigationTarget(disturbancePositionProperty.contextualData);
			}

			base.Deactivate(context, goal);
		}
	}
}
