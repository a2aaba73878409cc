/*
 * Runs the actor's escape movement until it has spent five seconds actually traversing. Activate
 * resets the timer and calls EscapeEnter. Execute calls EscapeUpdate and adds frame time only
 * while the status is TRAVERSING. The action completes when that total reaches five seconds and
 * the actor has stopped traversing. It stays valid while a path exists.
 */
using UnityEngine;
using UnityEngine.Scripting;
using System;

namespace AI
{
    [Preserve]
    public class EscapeAction : Action
    {
        public EscapeAction() : base()
        {
            id = ActionID.Escape;
            priority = 1.0f;
            canInterrupt = false;
            baseCost = 0.0f;
            precedence = 1.0f;
        }

        private const float MAX_TIME_ESCAPING = 5.0f;
        /// <summary>
        /// Counts only the seconds spent traversing, not wall time; it is reset in Activate.
        /// </summary>
        private float timeEscaping;

        public override void Initialize()
        {
            base.Initialize();
            effects.SetProperty(PROPERTY_KEY.Escaped, PROPERTY_TYPE.Variable, PROPERTY_KEY.Escaped);
        }

        public override void ApplyPreconditions(Actor context, WorldState worldStateGoal)
        {
            base.ApplyPreconditions(context, worldStateGoal);

            WorldStateProperty disturbExists = worldStateGoal.GetProperty(PROPERTY_KEY.DisturbanceExists);
            // The DisturbanceExists precondition is added only when the goal's property carries an
            // object.
            if (disturbExists != null && disturbExists.contextualData != null)
            {
                preConditions.SetProperty(PROPERTY_KEY.DisturbanceExists, PROPERTY_TYPE.Variable, PROPERTY_KEY.Escaped);
            }
        }

        public override bool IsValid(Actor context)
        {
            TraversalStatus status = context.GetTraversalStatus();
            return status != TraversalStatus.INVALID && status != TraversalStatus.NO_PATH;
        }

        public override bool IsComplete(Actor context, WorldState goal)
        {
            bool completedEscape = timeEscaping >= MAX_TIME_ESCAPING;
            bool finishedPath = context.GetTraversalStatus() != TraversalStatus.TRAVERSING;
            return completedEscape && finishedPath;
        }

        public override void Activate(Actor context, WorldState goal)
        {
            timeEscaping = 0.0f;
            context.EscapeEnter();
        }

        public override void Execute(Actor context, WorldState goal)
        {
            // Once five traversing seconds have built up, EscapeUpdate is no longer called, and
            // IsComplete waits for the status to leave TRAVERSING. For example, 3 s moving, 2 s
            // stalled, then 2 s moving reaches the cap after 7 s.
            if (timeEscaping < MAX_TIME_ESCAPING)
            {
                context.EscapeUpdate();
                if (context.GetTraversalStatus() == TraversalStatus.TRAVERSING)
                {
                    timeEscaping += Time.deltaTime;
                }
            }
        }

        public override void Deactivate(Actor context, WorldState goal)
        {
            base.Deactivate(context, goal);
            context.EscapeExit();
        }
    }
}
