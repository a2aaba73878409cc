/*
 * Plays a startle animation for an actor, driven by a work node passed in through the goal's
 * Startle property. The constructor and Initialize set up a non-interruptible, priority-1 action
 * whose effect sets Startle to true. Activate stores the work node in the per-actor data and
 * copies playback data from the node's animation before base activation. OnAnimationComplete
 * removes that node from the actor's work scheduler.
 */
using System;

using UnityEngine;

namespace AI {
    [UnityEngine.Scripting.Preserve]
    public class StartleAction : AnimateBaseAction {


        public StartleAction() {
            id = ActionID.Startle;
            priority = 1;
            canInterrupt = false;
            dataType = typeof(StartleActionData);
        }

        public override void Initialize() {
            base.Initialize();
            effects.SetProperty(PROPERTY_KEY.Startle, PROPERTY_TYPE.Boolean, true);
        }

        public override void Activate(Actor context, WorldState goal) {
            WorldStateProperty property = goal.GetProperty(PROPERTY_KEY.Startle);
            // A missing Startle property leaves the node null, so none of the steps below run.
            GameObject startleAnimWorkNode = property != null ? property.contextualData : null;
            (GetAnimateData(context) as StartleActionData).WorkNode = startleAnimWorkNode;
            IStartleAnimationWork workComponent = (startleAnimWorkNode != null) ? startleAnimWorkNode.GetComponent<IStartleAnimationWork>() : null;
            if (workComponent != null) {
                IInteractAnimId animId = workComponent.AnimationWorkId;
                if (animId != null) {
                    IAnimationPlaybackData playbackData = context.GetPlaybackData(animId);
                    if (playbackData != null) {
                        AnimateBaseActionData animateData = GetAnimateData(context);
                        animateData.CopyFrom(playbackData);
                        // Base activation happens only when the node, its animation id and the
                        // actor's playback data all exist.
                        base.Activate(context, goal);
                    }
                }
            }

        }
        protected override void OnAnimationComplete(Actor context, AnimateBaseActionData data) {
            if (context.WorkScheduler != null) {
                context.WorkScheduler.RemoveWork((data as StartleActionData).WorkNode);
            }
            base.OnAnimationComplete(context, data);
        }

        /// <summary>
        /// Per-actor data that keeps the work node until the animation completes.
        /// </summary>
        class StartleActionData : AnimateBaseActionData {

            public GameObject WorkNode { get; set; }

            public override void ResetToDefaults() {
                WorkNode = null;
                base.ResetToDefaults();
            }
        }

    }

}
