/*
 * Drives an action through one base-layer animation using a per-actor AnimateBaseActionData
 * record. Its State moves from Inactive to StartingAnimation, ConfimingAnimation, AnimationActive
 * and Completed. Activate arms the start, and Execute asks the actor to play the clip, waits until
 * the animator reports it as current, then watches its normalized time until it has played
 * through. Deactivate resets the state and the actor's animation parameters. Subclasses hook in
 * through StartAnimation, ConfirmedAnimation, IsAnimationComplete and OnAnimationComplete, and the
 * clip is matched by name hash or tag hash.
 */
using System;

namespace AI
{
    using UnityEngine.Scripting;

    [Preserve]
    public abstract class AnimateBaseAction : Action
    {
        /// <summary>
        /// Animator layer 0, the base layer, is the only layer checked.
        /// </summary>
        const int BASE_ANIM_LAYER = 0;
        public AnimateBaseAction()
            : base()
        {
            dataType = typeof(AnimateBaseActionData);
        }

        protected virtual AnimateBaseActionData GetAnimateData(Actor context)
        {
            return GetData(context) as AnimateBaseActionData;
        }

        /// <summary>
        /// Valid from Activate until Deactivate, so an inactive record makes the plan invalid.
        /// </summary>
        public override bool IsValid(Actor context)
        {
            return (GetAnimateData(context).State != AnimationState.Inactive);
        }

        public override bool IsComplete(Actor context, WorldState goal)
        {
            return (GetAnimateData(context).State == AnimationState.Completed);
        }

        public override void Activate(Actor context, WorldState goal)
        {
            // A record left in AnimationActive keeps running if its clip is still playing;
            // otherwise the clip is started again.
            AnimateBaseActionData animationData = GetAnimateData(context);

            //initial
            if (animationData.State != AnimationState.AnimationActive)
                animationData.State = AnimationState.StartingAnimation;

            //just incase the action was previous active
            else if (!IsPlayingAnimation(context, animationData, false))
                animationData.State = AnimationState.StartingAnimation;
        }

        public bool IsPlayingAnimation(Actor context, AnimateBaseActionData data, bool mustBeCurrentAnimation)
        {
            float unused;
            return IsPlayingAnimation(context, data, out unused, mustBeCurrentAnimation);
        }

        public bool IsPlayingAnimation(Actor context, AnimateBaseActionData data, out float normalizedTime, bool  mustBeCurrentAnimation)
        {
            if (data.ConfirmationType == AnimConfirmationType.Name)
                return context.IsPlayingAnimationName(data.NameHash, BASE_ANIM_LAYER, out normalizedTime, mustBeCurrentAnimation);

            return context.IsPlayingAnimationTag(data.TagHash, BASE_ANIM_LAYER, out normalizedTime, mustBeCurrentAnimation);
            
        }

        public override void Execute(Actor context, WorldState goal)
        {
            AnimateBaseActionData animationData = GetAnimateData(context);

            // The three checks run in sequence within one call, so a stage that changes State can
            // be followed by the next stage in the same update.
            if (animationData.State == AnimationState.StartingAnimation)
                AttemptToStartAnimation(context, animationData);

            if (animationData.State == AnimationState.ConfimingAnimation && IsPlayingAnimation(context, animationData, true))
            {
                animationData.State = AnimationState.AnimationActive;
                ConfirmedAnimation(context, goal);
            }

            if (animationData.State == AnimationState.AnimationActive)
                UpdateDuringAnimation(context, animationData);
        }

        protected virtual void ConfirmedAnimation(Actor context, WorldState goal)
        {

        }

        private void AttemptToStartAnimation(Actor context, AnimateBaseActionData data)
        {
            // A clip that is already playing is not replayed, but State then stays
            // StartingAnimation and the check repeats on the next update.
            if (!IsPlayingAnimation(context, data, false))
            {
                StartAnimation(context, data);
            }
        }

        protected virtual void StartAnimation(Actor context, AnimateBaseActionData data)
        {
            context.PlayAnimation(data);
            data.State = AnimationState.ConfimingAnimation;
        }

        private void UpdateDuringAnimation(Actor context, AnimateBaseActionData data)
        {
            if (IsAnimationComplete(context, data))
            {
                OnAnimationComplete(context, data);
                data.State = AnimationState.Completed;
            }
        }

        protected virtual bool IsAnimationComplete(Actor context, AnimateBaseActionData data)
        {
            if (data.State != AnimationState.AnimationActive)
            {
                return false;
            }

            float normalizedTime;

            // Requires the clip to be current and the layer to be out of transition. Normalized
            // time 1.0 means one full play, so 0.8 keeps waiting. If either condition fails, the
            // animation counts as complete.
            if (IsPlayingAnimation(context, data, out normalizedTime, true) && !context.GetAnimator().IsInTransition(BASE_ANIM_LAYER))
            {
                return normalizedTime >= 1.0f;
            }

             

            //if something is wrong, just give up
            return true;
        }

        protected virtual void OnAnimationComplete(Actor context, AnimateBaseActionData data)
        {
        }

        /// <summary>
        /// Does not call the base Deactivate, so the actor's OnActionDeactivated is not called from
        /// here.
        /// </summary>
        public override void Deactivate(Actor context, WorldState goal)
        {
            AnimateBaseActionData animationData = GetAnimateData(context);
            animationData.State = AnimationState.Inactive;
            context.ClearAnimationParameters(animationData);
        }
    }
}
