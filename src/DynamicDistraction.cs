/*
 * Turns this object into a one-time distraction. The first Activate call records the triggering
 * actor, plays the configured animation and sound, starts a delayed reaction on that actor, and
 * attaches a Distraction component that draws nearby actors. Update then retires that distraction
 * after it has been used long enough, after it has gone too long unused, or once the triggering
 * actor poses no threat. A respawn skip retires it at once, and Warn only feeds a per-physics-step
 * warning flag to the animator.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DynamicDistraction : MonoBehaviour, IDistractionSpawner, IStartleAnimationWork {
    [SerializeField]
    private List<CharacterDetectionTrigger> _triggers;

    /// <summary>
    /// Set by Activate and cleared only in Start, so it doubles as the guard that makes Activate
    /// act a single time.
    /// </summary>
    private Actor distractionTriggeredBy = null;
    private bool activated = false;
    private Distraction distraction = null;

    private CueSheetRequester cueSheetRequester = null;
    private bool beingUsed = false;
    /// <summary>
    /// Seconds a non-player actor has spent using this object since it last began, compared against
    /// distractionDuration.
    /// </summary>
    private float timeBeingUsed = 0;
    private float timeActivated = 0;

    [SerializeField]
    private SuspicionGauge.SuspicionWeight suspicionWeight;
    [SerializeField]
    private float distractionDuration = 5;
    [SerializeField]
    private float maxUninteractedTime = 20; // distraction will disappear after this much time
    [SerializeField]
    private float noiseRadius = 15;
    [SerializeField]
    private float lookAtTime = 2.5f;
    [SerializeField]
    private Actor.Mood moodType = Actor.Mood.SUSPICIOUS;
    [SerializeField]
    private InteractAnimIdSO solverReactionAnim;
    /// <summary>
    /// Exposes activatorReactionAnim, the same asset DelayAndStartle requires before it asks the
    /// triggering actor to react.
    /// </summary>
    public IInteractAnimId AnimationWorkId {
        get {
            return activatorReactionAnim;
        }
    }

    [SerializeField]
    private string cueSheet;
    [SerializeField]
    private string activateSound;
    [SerializeField]
    private AnimationClip animationClipToDisplace;
    [SerializeField]
    private Animation animatedObject;
    private bool warn;
    [SerializeField]
    private Animator animatorToActivate;
    [SerializeField]
    private DynamicEventFunctionSpecifier activationEvent;
    [SerializeField]
    private InteractAnimIdSO activatorReactionAnim;
    [SerializeField]
    private float activatorReactionDelay = 0.5f;
    [SerializeField]
    private bool activatorAnimHighPriority = false;
    public bool ActivatorAnimHighPriority {
        get {
            return activatorAnimHighPriority;
        }
    }

    private void Awake() {
        if (animatedObject == null) {
            animatedObject = GetComponent<Animation>();
        }

        // Registers the clip on the Animation component under its own name if missing, so
        // PlayAnimation can find it by name.
        if (animatedObject != null && animationClipToDisplace != null && animatedObject[animationClipToDisplace.name] == null)
            animatedObject.AddClip(animationClipToDisplace, animationClipToDisplace.name);

        cueSheetRequester = new AudioCueSheetRequester( cueSheet );

        // Subscribed here rather than in OnEnable, so a respawn skip still clears the distraction
        // while this component is disabled.
        PlayerRespawnSequencer.OnRespawnSkip += HandleOnRespawnSkip;
    }

    private void Start() {
        distractionTriggeredBy = null;
        distraction = null;
        activated = false;
        beingUsed = false;
        timeBeingUsed = 0;

        cueSheetRequester.Request();
    }

    private void OnDestroy() {
        cueSheetRequester.Release();
        PlayerRespawnSequencer.OnRespawnSkip -= HandleOnRespawnSkip;
    }

    // Update is called once per frame
    private void Update() {
        if (distraction != null && distraction.IsEnabledAndPerceptible()) {
            if (beingUsed) {
                timeBeingUsed += Time.deltaTime;
            }
            timeActivated += Time.deltaTime;

            // The checks run in this order. With the defaults, an NPC that starts using it 3 s in
            // ends it just after 8 s, while an unused one ends at 20 s.
            if (timeBeingUsed > distractionDuration) {
                distraction.DisableDistraction();
                distraction = null;
            } else if (timeActivated >= maxUninteractedTime) {
                distraction.DisableDistraction();
                distraction = null;
            } else if (distractionTriggeredBy != null && !distractionTriggeredBy.PosesAThreatToAnyone()) {
                distraction.DisableDistraction();
                distraction = null;
            }
        }
    }

    private void HandleOnRespawnSkip() {
        if (distraction != null) {
            distraction.DisableDistraction();
            distraction = null;
        }
    }

    private IEnumerator DelayAndStartle( Actor target, float wait ) {
        // Nothing happens without a reaction animation or when the target has a Spawnee component.
        // The target is rechecked after the wait because it may have been destroyed meanwhile.
        if (activatorReactionAnim != null && target.GetComponent<Spawnee>() == null) {// for now don't play for spawnee
            yield return new WaitForSeconds( wait );

            if (target != null) {
                target.TriggeredDistraction( this );
            }
        }
    }

    private void OnEnable() {
        Actor.OnBeginUsingSmartObject += HandleActorOnBeginUsingSmartObject;
    }

    private void OnDisable() {
        Actor.OnBeginUsingSmartObject -= HandleActorOnBeginUsingSmartObject;
    }

    #region IDistractionSpawner methods
    public Distraction GetSpawnedDistraction() {
        return distraction;
    }
    #endregion

    private void CreateDistraction() {
        if (distraction == null) {
            // Falls back to the legacy startled reaction when no solver animation is assigned.
            IInteractAnimId animationWork = solverReactionAnim != null ? solverReactionAnim : Distraction.ConvertLegacyAnimationSetting( Distraction.ReactionType.Startled );
            distraction = gameObject.AddComponent<Distraction>();
            distraction.Init( noiseRadius, _triggers, lookAtTime, animationWork, moodType, suspicionWeight );
            distraction.OnlyEffectActorsAroundDuringActivation = true;
            // Cleared so the use timer waits for a new non-player user.
            beingUsed = false;
        }
    }

    private void HandleActorOnBeginUsingSmartObject( GameObject smartObject, Actor user ) {
        // Only non-player users start the use timer, and each new use restarts it from zero.
        if (smartObject == this.gameObject && !user.IsPlayer()) {
            beingUsed = true;
            timeBeingUsed = 0;
        }
    }

    #region Public Methods
    public bool IsActivated() {
        return activated;
    }

    public bool WasTriggeredBy( Actor actor ) {
        return distractionTriggeredBy == actor;
    }

    /// <summary>
    /// Activate the dynamic distraction which creates a distraction zone at location
    /// </summary>
    public void Activate( Actor triggeredBy ) {
        if (distractionTriggeredBy == null) {
            distractionTriggeredBy = triggeredBy;

            activated = true;
            StartCoroutine( DelayAndStartle( distractionTriggeredBy, activatorReactionDelay ) );
            PlayAnimation();
            PlayTriggeredSound();
            CreateDistraction();
            // The TouchBlob is deactivated only when this object also has a Collider.
            Collider distractionCollider = GetComponent<Collider>();
            if (distractionCollider != null) {
                TouchBlob touchBlob = GetComponent<TouchBlob>();
                if (touchBlob != null) {
                    touchBlob.ActivateTouchBlob(false);
                }
            }
            if (activationEvent.HasSetDynamicEvent()) {
                activationEvent.CallSpecifiedFunction();
            }
        }
    }

    public void Warn() {
        warn = true;
    }
    #endregion

    private void FixedUpdate() {
        if (animatorToActivate != null) {
            // Each Warn shows as true in the animator's warning bool for one physics step, then
            // the flag resets until the next Warn.
            animatorToActivate.SetBool( AnimHashes.warning, warn );
            warn = false;
        }
    }

    private void PlayAnimation() {
        if (animatedObject != null) {
            if (animationClipToDisplace != null && animatedObject[animationClipToDisplace.name] != null) {
                animatedObject.Play( animationClipToDisplace.name );
            }
        }
        if (animatorToActivate != null) {
            animatorToActivate.SetBool( AnimHashes.active, true );
        }
    }

    private void PlayTriggeredSound() {
        AudioCuePlayer.PlayAudioCue( cueSheet, activateSound, transform.position );
    }

    /// <summary>
    /// The startle context is valid only for the actor who activated this object.
    /// </summary>
    public bool ValidContext( Actor actor ) {
        return WasTriggeredBy( actor );
    }
}
