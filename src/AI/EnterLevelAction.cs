/*
 * Brings an actor into the level through a spawn point using an animated entry. Activate turns off
 * hull collision, starts the SpawnPointTraverser and places the actor at the spawn point's outside
 * alignment. It also sets up the spawn point's enter animation, and the animator is held at speed
 * zero until that animation is confirmed. On confirmation, the root is shifted horizontally so the
 * pose predicted at 0.9 normalized time lands on the inside alignment. Execute then target-matches
 * toward that end pose, and the clip counts as done at 0.9. Deactivate teleports to the exact end
 * point, restores collision and animator speed, and completes the entry.
 */
using UnityEngine;
using UnityEngine.Scripting;
using System;

namespace AI
{
    [Preserve]
    public class EnterLevelAction : AnimateBaseAction
    {
        public EnterLevelAction() : base()
        {
            id = ActionID.EnterLevel;
            priority = 1.0f;
            canInterrupt = false;
        }

        public override bool IsValid(Actor context)
        {
            return true;
        }

        public override void Initialize()
        {
            base.Initialize();
            effects.SetProperty(PROPERTY_KEY.EnteredArea, PROPERTY_TYPE.Boolean, true);
        }

        /// <summary>
        /// The spawn point comes from the contextual object of the goal's EnteredArea property;
        /// Activate and GetEndPosition both read it here.
        /// </summary>
        SpawnPoint GetSpawnPoint(WorldState goal)
        {
            WorldStateProperty enteredWSP = goal.GetProperty(PROPERTY_KEY.EnteredArea);
            var spawnPointObject = enteredWSP != null ? enteredWSP.contextualData : null;
            return spawnPointObject.GetComponent<SpawnPoint>();
        }

        public override void Activate(Actor context, WorldState goal)
        {
            context.EnableHullCollision(false);

            var traverser = context.GetComponent<SpawnPointTraverser>();
            var spt = GetSpawnPoint(goal);
            traverser.BeginEntering(spt);

            // These settings are filled in before base.Activate is called at the end. A zero
            // crossfade time enters the clip immediately, and confirmation is done by state name.
            AnimateBaseActionData aminfo = GetAnimateData(context);
            aminfo.PlayType = AnimParameterType.Crossfade;
            aminfo.NameHash = spt.EnterAnimNameHash;
            aminfo.CrossfadeTime = 0.0f;
            aminfo.ConfirmationType = AnimConfirmationType.Name;

            // The actor starts at the outside alignment, so both the animation and the later
            // correction are measured from the spawn point.
            var align = spt.GetAlignmentOutside();
            context.transform.position = align.position;
            context.transform.rotation = align.rotation;

            base.Activate(context, goal);
        }

        /// <summary>
        /// One cut-off is shared by three places: the prediction in ConfirmedAnimation, the end of
        /// MatchTarget, and the completion check. The last tenth of the clip is never waited for,
        /// and Deactivate's teleport finishes the placement.
        /// </summary>
        const float endNormalizedTime = 0.9f;
        protected override void StartAnimation(Actor context, AnimateBaseActionData data)
        {
            // Speed zero holds the clip on its first frame until ConfirmedAnimation sets it back
            // to 1.
            context.SetAnimatorSpeed(0.0f);
            base.StartAnimation(context, data);
        }

        protected override void ConfirmedAnimation(Actor context, WorldState goal)
        {
            // The animator predicts where the body will be at the cut-off, and the actor is moved
            // by the horizontal gap. For example, a predicted position of (2,0,5) against an end
            // point of (3,1,4) gives posDelta (1,0,-1) once y is zeroed.
            context.GetAnimator().SetTarget(AvatarTarget.Body, endNormalizedTime);
            context.ForceAnimatorUpdate();
            Vector3 animatorFinalPosition = context.GetAnimator().targetPosition;

            GetEndPosition(context, goal, out var finalPosition, out var finalForward);
            Vector3 posDelta = finalPosition - animatorFinalPosition;
            // Height is not corrected here; GetEndPosition's floor projection and the final
            // Teleport handle it.
            posDelta.y = 0.0f;
            context.transform.position += posDelta;

            context.SetAnimatorSpeed(1.0f);
        }

        protected override void OnAnimationComplete(Actor context, AnimateBaseActionData data)
        {
            // Teleport is in deactivate
        }

        protected override bool IsAnimationComplete(Actor context, AnimateBaseActionData data)
        {
            // If the base check has not finished yet, the clip is also treated as complete once
            // its normalized time reaches the shared cut-off.
            if (base.IsAnimationComplete(context, data))
            {
                return true;
            }

            if (IsPlayingAnimation(context, data, out float timeDone, true))
            {
                return timeDone >= endNormalizedTime;
            }

            return false;
        }

        public override void Execute(Actor context, WorldState goal)
        {
            base.Execute(context, goal);
            AnimateBaseActionData data = GetAnimateData(context);

            // Matching starts only once. It waits until layer 0 has left its transition, so the
            // state info read below belongs to the enter clip.
            if (data.State == AnimationState.AnimationActive &&
                !data.StartedMatchTarget && !context.GetAnimator().IsInTransition(0))
            {
                // matching as soon as possible makes the character finish their turn into position on the spawn before walking in (valid for entries through windows and doors)
                var stateInfo = context.GetAnimator().GetCurrentAnimatorStateInfo(0);
                var startNormalizedTime = stateInfo.normalizedTime;

                GetEndPosition(context, goal, out var finalPosition, out var finalForward);
                // Matching runs from the later of the current time and 0.1 up to 0.9, at full
                // position and rotation weight. For example, a start time of 0.03 matches over 0.1
                // to 0.9, and a start time of 0.4 matches over 0.4 to 0.9.
                context.GetAnimator().MatchTarget(
                    finalPosition,
                    Quaternion.LookRotation(finalForward, Vector3.up),
                    AvatarTarget.Root,
                    new MatchTargetWeightMask(new Vector3(1.0f, 1.0f, 1.0f), 1.0f),
                    Mathf.Max(startNormalizedTime, 0.1f),
                    endNormalizedTime
                    );

                data.StartedMatchTarget = true;
            }
        }

        /// <summary>
        /// The inside alignment is projected onto the floor, falling back to its raw position when
        /// no floor is found. The final facing is the opposite of the alignment's forward.
        /// </summary>
        void GetEndPosition(Actor context, WorldState goal, out Vector3 position, out Vector3 forward)
        {
            var spt = GetSpawnPoint(goal);
            var align = spt.GetAlignmentInside();
            if (!context.ColliderData.GetPositionOnFloor(align.position, out position))
            {
                position = align.position;
            }
            forward = -align.forward;
        }

        public override void Deactivate(Actor context, WorldState goal)
        {
            // Teleporting to the exact end point removes any drift left by target matching. Hull
            // collision is turned back on only after the actor is inside.
            GetEndPosition(context, goal, out var finalPosition, out var finalForward);
            context.Teleport(finalPosition, true);
            context.transform.forward = finalForward;
            context.EnableHullCollision(true);

            var traverser = context.GetComponent<SpawnPointTraverser>();
            traverser.CompleteEnter();

            // Speed is restored here as well, because if the action ends before ConfirmedAnimation
            // runs, the animator would otherwise stay frozen at zero.
            context.SetAnimatorSpeed(1.0f);

            base.Deactivate(context, goal);
        }
    }
}
