/*
 * Nested helper types that an actor keeps as part of its state. Each helper carries its own data
 * between frames but does nothing on its own: its owner drives it with calls such as Update, Move,
 * Rotate, OnAnimatorIK or OnUse. Two are timed, the look-at weight blend and the breath puffs, and
 * both advance by the frame's delta time. Awake creates the look-at manager only when the actor
 * has an animator, and the breath controller only when breath particles are assigned.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The small helpers an actor keeps in its state.
/// </summary>
public partial class Actor : MonoBehaviour
{
    /// <summary>
    /// What GatherAnimationSystemData copies from the animator for one layer.
    /// </summary>
    public struct AnimationStateInfo
    {
        public int TagHash;
        public int NameHash;
        public float Length;
        /// <summary>
        /// The portion of the state played so far, where 1 is one full length; a looping state
        /// keeps counting past 1, one whole number per loop.
        /// </summary>
        public float NormalizedTime;
        public bool Loop;
    }

    /// <summary>
    /// Waits until the tagged state is playing out of any transition, then starts the match once.
    /// </summary>
    private class MatchTargetStarter
    {
        private readonly int animationTag;
        private readonly Vector3 position;
        private readonly Quaternion rotation;
        private readonly AvatarTarget target;
        private readonly MatchTargetWeightMask weightMask;
        private readonly float startNormalizedTime;
        private readonly float targetNormalizedTime;
        /// <summary>
        /// Set after the first MatchTarget call, so every later Update does nothing, even once that
        /// match has finished.
        /// </summary>
        private bool started;

        public MatchTargetStarter(int animationTag, Vector3 position, Quaternion rotation, AvatarTarget target, MatchTargetWeightMask weightMask, float startNormalizedTime, float targetNormalizedTime)
        {
            this.animationTag = animationTag;
            this.position = position;
            this.rotation = rotation;
            this.target = target;
            this.weightMask = weightMask;
            this.startNormalizedTime = startNormalizedTime;
            this.targetNormalizedTime = targetNormalizedTime;
        }

        public void Update(Animator animator)
        {
            // Checks layer 0 only. The match begins once that layer is out of any transition, no
            // other match is running, and its current state carries the stored tag hash.
            if (!started && !animator.IsInTransition(0) && !animator.isMatchingTarget &&
                animator.GetCurrentAnimatorStateInfo(0).tagHash == animationTag)
            {
                animator.MatchTarget(position, rotation, target, weightMask, startNormalizedTime, targetNormalizedTime);
                started = true;
            }
        }
    }

    /// <summary>
    /// Moves and turns the actor onto a smart object's alignment while it interacts.
    /// </summary>
    public class InteractAlignment
    {
        /// <summary>
        /// MoveRate times deltaTime is the fraction of the remaining gap closed this frame, clamped
        /// to 1. At 60 fps that is 5 × 0.0167 ≈ 0.083, about 8% of the gap; a frame of 0.2 s or
        /// longer closes the whole gap.
        /// </summary>
        private const float MoveRate = 5.0f;
        /// <summary>
        /// Degrees per second. At 60 fps each frame turns at most 6°, so a 90° gap takes 15 frames.
        /// </summary>
        private const float TurnRate = 360.0f;

        private Transform alignment;
        private bool active;

        public Transform Alignment
        {
            get { return alignment; }
            // Assigning a transform also switches the alignment on, and assigning null switches it
            // off.
            set
            {
                alignment = value;
                active = value != null;
            }
        }

        public bool Active
        {
            // Reports false once the alignment transform is gone, even if active was left true.
            get { return active && alignment != null; }
            set { active = value; }
        }

        public void Move(Character.ColliderData colliderData, float deltaTime)
        {
            // Dereferences alignment without a null check, so callers check Active first. The gap
            // is flattened on the next line, so the actor only slides horizontally toward the
            // point.
            Vector3 delta = alignment.position - colliderData.GetRootPositionWorld();
            delta.y = 0f;
            colliderData.Move(delta * Mathf.Clamp01(deltaTime * MoveRate), deltaTime);
        }

        public void Rotate(Character.ColliderData colliderData, float deltaTime)
        {
            Transform actorTransform = colliderData.transform;
            Vector3 forward = alignment.forward;
            forward.y = 0f;
            // An alignment facing straight up or down leaves no horizontal facing. In that case
            // the rotation is left as it is instead of passing a zero vector to LookRotation.
            if (forward.sqrMagnitude > Mathf.Epsilon)
            {
                actorTransform.rotation = Quaternion.RotateTowards(actorTransform.rotation, Quaternion.LookRotation(forward, Vector3.up), TurnRate * deltaTime);
            }
        }
    }

    /// <summary>
    /// The inspector's list of animator parameters scaled with movement speed.
    /// </summary>
    [Serializable]
    private class MoveAnimationModulators
    {
        /// <summary>
        /// Starts as an empty array, not null, so it can be looped over before the inspector fills
        /// it.
        /// </summary>
        [SerializeField] private MoveAnimationModulator[] modulators = new MoveAnimationModulator[0];

        public MoveAnimationModulator[] Modulators
        {
            get { return modulators; }
        }
    }

    /// <summary>
    /// Sorts components nearest first from RefPosition.
    /// </summary>
    private class CompareDistanceToPosition : IComparer<Component>
    {
        public Vector3 RefPosition { get; set; }

        /// <summary>
        /// Compares squared distances, which gives the same order as true distances without a
        /// square root; equal distances return 0.
        /// </summary>
        public int Compare(Component a, Component b)
        {
            float distA = Vector3.SqrMagnitude(a.transform.position - RefPosition);
            float distB = Vector3.SqrMagnitude(b.transform.position - RefPosition);
            return distA.CompareTo(distB);
        }
    }

    /// <summary>
    /// When this actor last used a point of interest, and how long it leaves it alone after.
    /// </summary>
    private class POI_Info
    {
        private readonly PointOfInterest poi;
        /// <summary>
        /// Negative infinity makes Time.time minus it infinite, so the first cooldown check returns
        /// false until OnUse runs.
        /// </summary>
        private float lastUseTime = float.NegativeInfinity;
        private float cooldownTime;

        public POI_Info(PointOfInterest poi)
        {
            this.poi = poi;
        }

        public void OnUse()
        {
            lastUseTime = Time.time;
            // The cooldown is asked of the point on every use, not fixed when the record is built.
            cooldownTime = poi.GenerateCooldownTime();
        }

        public bool IsWithinCooldownTime()
        {
            // True while fewer than cooldownTime seconds have passed since the last use. Before
            // any use, or with a zero cooldown, it is false.
            return Time.time - lastUseTime < cooldownTime;
        }
    }

    /// <summary>
    /// Turns the head towards a target through the animator's look-at IK.
    /// </summary>
    private class LookAtManager
    {
        /// <summary>
        /// Weight units per second, so fading fully in or out takes 0.25 seconds.
        /// </summary>
        private const float BlendRate = 4.0f;

        private readonly Animator animator;
        private GameObject target;
        private bool requireLineOfSight;
        private float weight;

        public LookAtManager(Animator animator)
        {
            this.animator = animator;
        }

        public void LookAt(GameObject target, bool requireLineOfSight)
        {
            this.target = target;
            this.requireLineOfSight = requireLineOfSight;
        }

        public void StopLookAt()
        {
            target = null;
        }

        public void OnAnimatorIK()
        {
            // When line of sight is required, any hit on the navigation collision layers counts as
            // having no target and fades the head out. The line runs from one unit above the
            // actor's root to the target's position.
            bool hasTarget = target != null && (!requireLineOfSight || !Physics.Linecast(animator.transform.position + Vector3.up, target.transform.position, RepubliqueCollision.NavigationCollisionLayers));
            // Moves the weight toward 1 or 0 by a capped step instead of snapping, so the head
            // eases in and out.
            weight = Mathf.MoveTowards(weight, hasTarget ? 1f : 0f, Time.deltaTime * BlendRate);
            animator.SetLookAtWeight(weight);
            // The look position keeps following a target even while line of sight is blocked, so
            // the head fades out from the direction it was facing.
            if (target != null)
            {
                animator.SetLookAtPosition(target.transform.position);
            }
        }
    }

    /// <summary>
    /// Puffs the breath particles once per breath.
    /// </summary>
    private class BreathEffectController
    {
        /// <summary>
        /// Seconds between puffs. The first puff comes one full interval after the controller is
        /// created.
        /// </summary>
        private const float BreathInterval = 3.0f;

        private readonly ParticleSystem particles;
        private float timeSinceBreath;

        public BreathEffectController(ParticleSystem particles)
        {
            this.particles = particles;
        }

        public void Update(float deltaTime)
        {
            // Unity's null check also skips a particle system that has been destroyed.
            if (particles == null)
            {
                return;
            }
            timeSinceBreath += deltaTime;
            if (timeSinceBreath >= BreathInterval)
            {
                // Resets to zero instead of subtracting the interval, so a long frame gives a
                // single puff and any overshoot is dropped.
                timeSinceBreath = 0f;
                particles.Play();
            }
        }
    }
}
