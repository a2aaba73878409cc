/*
 * Idles the actor for about ten seconds at a time. IsComplete advances its own timer and reports
 * true once the timer passes ten seconds, resetting it for the next run. A player keeps looking at
 * a perceived actor target, or at the main camera when there is no target. Deactivate stops
 * looking and ends the idle. For a player with a restrictive door on the path, it also halts
 * movement and may escape to cover.
 */
using UnityEngine;
using UnityEngine.Scripting;
using System;

namespace AI
{
    [Preserve]
    public class IdleAction : Action
    {
        public IdleAction() : base()
        {
            id = ActionID.Idle;
            priority = 2.0f;
            canInterrupt = false;

            timer = 0.0f;
            timeIdle = 10.0f;
        }

        public override bool IsValid(Actor context)
        {
            // NPCs are always valid. A player is invalid only in gamepad mode when AbcController
            // exists and IsHopeInputEnabled returns true.
            return !context.IsPlayer() || !InGameOptions.Instance.GamepadMode || AbcController.Instance == null || !AbcController.Instance.IsHopeInputEnabled();
        }

        public override void Initialize()
        {
            base.Initialize();
            effects.SetProperty(PROPERTY_KEY.Idling, PROPERTY_TYPE.Boolean, true);
        }

		/// <summary>
		/// The timer lives on the action and advances only when IsComplete is called. At 0.02 s per
		/// call, it passes ten after roughly 500 calls and then drops back to zero.
		/// </summary>
		float timer;
		float timeIdle;
		public override bool IsComplete(Actor context, WorldState goal)
		{
			timer += Time.deltaTime;
            if (timer > timeIdle)
            {
                timer = 0.0f;
                return true;
            }
            return false;
        }

		public override void Execute(Actor context, WorldState goal)
		{
			if (context.IsPlayer())
			{
				UpdateLookAt(context);
			}
		}

		void UpdateLookAt(Actor context)
		{
			Perception perception = context.GetCurrentPerception();
			// A target that is not an Actor, or one that has been lost, stops the look-at. The
			// camera is used only when no target exists at all.
			if (perception.target != null)
			{
				Actor actor = perception.target.GetComponent<Actor>();
				if(actor != null && !perception.HasLostTarget())
				{
					context.LookAt(actor.VisionReference.gameObject,false);
                } else {
					context.StopLookAt();
				}
			}
			else
			{
                if (BioCamManager.Instance != null && BioCamManager.Instance.MainCamera != null)
                {
                    context.LookAt(BioCamManager.Instance.MainCamera.gameObject, false);
                }                
            }
		}
		
		public override void Activate(Actor context, WorldState goal)
		{
		    if (context.IsPlayer())
				UpdateLookAt(context);
			else
				context.StopLookAt();

			context.BeginIdle();
		}
		
		public override void Deactivate(Actor context, WorldState goal)
		{
			base.Deactivate(context, goal);
			if(context != null && context.IsPlayer() && context.AnyDoorOnPathIsRestrictive())
			{
                bool useCover = context.GetAutomaticCoverSelection();

                context.CompleteMovement();

                if (useCover)
				{
					context.DoQuickEscapeToCover();
				}
			}
			context.StopLookAt();
			
			context.EndIdle();
		}
    }
}
