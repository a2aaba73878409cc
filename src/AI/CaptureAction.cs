/*
 * Plans and runs a capture. The action offers TargetCaptured as its effect, and when planned it
 * also requires AtTargetPosition on the capturee so that a pursuit can bring the actor back within
 * reach. Activate, Execute and Deactivate hand the work to the actor's BeginCapture, CaptureUpdate
 * and EndCapture. Execute passes in the object stored in the goal's AtTargetPosition property.
 * Completion is read from the actor, and the action may run alongside a PursuitAction.
 */
using UnityEngine;
using UnityEngine.Scripting;

namespace AI
{
    [Preserve]
    public class CaptureAction : Action
    {
        public CaptureAction() : base()
        {
            id = ActionID.Capture;
            priority = 1.0f;
            canInterrupt = false;
        }

        public override bool IsValid(Actor context)
        {
            return context.IsCaptureValid();
        }

        public override void Initialize()
        {
            base.Initialize();
            effects.SetProperty(PROPERTY_KEY.TargetCaptured, PROPERTY_TYPE.Boolean, true);
        }

        public override void ApplyPreconditions(Actor context, WorldState worldStateGoal)
        {
            base.ApplyPreconditions(context, worldStateGoal);

            //Set the at target position property to allow the pursuit action to be performed in the event that the capturee wanders off
            WorldStateProperty capturee = worldStateGoal.GetProperty(PROPERTY_KEY.TargetCaptured);
            if (capturee.contextualData != null)
            {
                Actor capturuee = capturee.contextualData.GetComponent<Actor>();
                // Only a capturee with an Actor component gets the AtTargetPosition requirement;
                // any other object leaves the goal unchanged.
                if (capturuee != null)
                {
                    worldStateGoal.SetProperty(PROPERTY_KEY.AtTargetPosition, PROPERTY_TYPE.Variable, capturee.contextualData);
                }
            }
        }

        public override bool IsComplete(Actor context, WorldState goal)
        {
            bool result = false;

            WorldStateProperty capturewsp = goal.GetWorldStateProperty(PROPERTY_KEY.AtTargetPosition);
            // IsComplete and Execute both depend on the AtTargetPosition property that
            // ApplyPreconditions adds.
            if (capturewsp != null)
            {
                result = context.IsCaptureComplete();
            }
            else
            {
                // With no AtTargetPosition there is nothing to track, so the action reports itself
                // complete instead of waiting on the actor.
                Debug.LogError("Property of AtTargetPosition is null at CaptureAction.");
                result = true;
            }

            return result;
        }

        public override bool CanDoBoth(Action other)
        {
            // Pursuit is the only action allowed to run at the same time, which matches the
            // AtTargetPosition requirement added while planning.
            return other is PursuitAction;
        }

        public override void Activate(Actor context, WorldState goal)
        {
            context.BeginCapture();
        }

        public override void Execute(Actor context, WorldState goal)
        {
            WorldStateProperty capture = goal.GetWorldStateProperty(PROPERTY_KEY.AtTargetPosition);
            if (capture != null)
            {
                context.CaptureUpdate(capture.contextualData);
            }
            else
            {
                Debug.LogError("Property of AtTargetPosition is null at CaptureAction.");
            }
        }

        public override void Deactivate(Actor context, WorldState goal)
        {
            base.Deactivate(context, goal);
            context.EndCapture();
        }
    }
}
