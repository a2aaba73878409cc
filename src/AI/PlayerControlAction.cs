/*
 * Hands the character to player input for as long as the input check on AbcController.Instance
 * passes. With priority 2 it outranks the priority-1 actions here, and because IsComplete is
 * always false it ends only when it becomes invalid or is replaced. Activate and Deactivate
 * bracket the player-control calls on the actor, and each Execute updates control and steers where
 * a player actor looks.
 */
using UnityEngine;

namespace AI
{
	//============================================
	//! Used when the player is controlling the character
	[UnityEngine.Scripting.Preserve]
	public class PlayerControlAction : Action
	{
		//--------------------------------
		public PlayerControlAction() : base()
		{
			id = ActionID.PlayerControl;
			// Priority 2 is above the 1f used by the other actions here.
			priority = 2f;
			canInterrupt = false;
		}
		
		//--------------------------------
		public override void Initialize()
		{
			base.Initialize();
			
			effects.SetProperty(PROPERTY_KEY.OnPlayerControl, PROPERTY_TYPE.Boolean, true);
		}
		
		//--------------------------------
		public override bool IsValid(Actor context)
		{
			// A missing controller instance counts as invalid.
			return ((AbcController.Instance != null) && AbcController.Instance.IsHopeInputEnabled());
		}

		//--------------------------------
		public override bool IsComplete(Actor context, WorldState goal)
		{
			// Never completes by itself; it runs until input is disabled and IsValid fails.
			return false;
		}

		//--------------------------------
		public override void Activate(Actor context, WorldState goal)
		{
			context.StopLookAt();
			// Any previous look target is cleared before player control begins.
			context.BeginPlayerControl();
		}

		//--------------------------------
		public override void Execute(Actor context, WorldState goal)  
		{			
			// Player control updates every tick; head tracking below applies only to player
			// actors.
			context.UpdatePlayerControl();
			if (context.IsPlayer())
			{
				Perception	dominantPerception = context.GetCurrentPerception();
				// With a perceived actor target the player looks at it until it is lost; a target
				// without an Actor component stops the look.
				if (dominantPerception.target != null)
				{
					Actor	targetActor = dominantPerception.target.GetComponent<Actor>();
					if (targetActor != null)
					{
						if (!dominantPerception.HasLostTarget())
						{
							// Looks at the target's VisionReference object rather than at its
							// root.
							context.LookAt(targetActor.VisionReference.gameObject, false);
						}
						else
						{
							context.StopLookAt();
						}
					}
					else
					{
						context.StopLookAt();
					}
				}
				else if ((BioCamManager.Instance != null) && (BioCamManager.Instance.MainCamera != null))
				{
					// With no perceived target, the player looks at the main camera when one
					// exists; otherwise the current look is kept.
					context.LookAt(BioCamManager.Instance.MainCamera.gameObject, false);
				}
			}
		}

		//--------------------------------
		public override void Deactivate(Actor context, WorldState goal)
		{
			// Look-at and player control are cleared after the base deactivation runs.
			base.Deactivate(context, goal);
			context.StopLookAt();
			context.EndPlayerControl();
		}
	}
}
