/*
 * Runs a fuse box as a small state machine over its linked objects. Hack events flip it between
 * HACK_START, which toggles every link and the hack, and HACK_STOP, which toggles them back; the
 * first link animation to finish then settles it into HACKED or IDLE. While IDLE it cycles any
 * timed links through a repeating sequence, and a player entering a link's detect trigger moves it
 * to ALERTING, which runs a Distraction until a realtime countdown ends. Using the box as a smart
 * object returns it to IDLE.
 */
using System;

using UnityEngine;

public class FuseBox : BioObject, IDistractionSpawner {
    private enum State {
        IDLE,
        ALERTING,
        HACKED,
        TIMED,
        HACK_START,
        HACK_STOP
    }

    /// <summary>
    /// A linked object and its optional on/off window, in seconds within the repeating sequence,
    /// used while the box is IDLE.
    /// </summary>
    [Serializable]
    public class LinkedObject {
        public FuseBoxLinkedObject link;
        public bool useTime;
        public float timeOn;
        public float timeOff;
    }

    /// <summary>
    /// The box starts IDLE, and OnEnable moves it to HACK_START when this is set.
    /// </summary>
    [SerializeField]
    private bool startActive = true;
    [SerializeField]
    private float sequenceDuration = 5;

    /// <summary>
    /// Position in the repeating sequence, advanced only while IDLE and wrapped by
    /// sequenceDuration.
    /// </summary>
    private float sequenceTimer = 0;

	[SerializeField]
	public FuseBox.LinkedObject[] linkedObjects;

    [SerializeField]
    private float distractDuration = 10.0f;
    [SerializeField]
    private float distractRadius = 30.0f;
    [SerializeField]
    private float distractLookAtTime;
    [SerializeField]
    private Distraction.ReactionType distractReactionType;
    [SerializeField]
    private Actor.Mood distractMoodType;
    [SerializeField]
    private SuspicionGauge.SuspicionWeight suspicionWeight;
    [SerializeField]
    private System.Collections.Generic.List<CharacterDetectionTrigger> distractUseTriggers;

    [SerializeField]
    private string distractionAudioCueSheet;
    [SerializeField]
    private string distractionAudioCueName;
    [SerializeField]
    private string distractionDeactivateCueName;
    [SerializeField]
    private Transform distractionSoundPosition;

    private Distraction distraction = null;

    /// <summary>
    /// Realtime seconds left in the current alert.
    /// </summary>
    private float timeLeft = 0;
    private State currentState = State.IDLE;
    /// <summary>
    /// Keeps OnDestroy from releasing a cue sheet that Start never requested.
    /// </summary>
    private bool ranStart = false;

    #region Unity Methods

    protected override void Start() {
        base.Start();

        CueSheetManager.RequestCueSheet( distractionAudioCueSheet );
        this.ranStart = true;
    }

    private void OnDestroy() {
        if (this.ranStart) {
            CueSheetManager.ReleaseCueSheet( distractionAudioCueSheet );
        }
    }

    #endregion

    /// <summary>
    /// Applies only the allowed moves from the current state and silently ignores any other
    /// request. The side effects of a move run before the new state is recorded.
    /// </summary>
    private void Transition( State toState ) {
        State fromState = currentState;

        switch (toState) {
            case State.IDLE:
                if (fromState == State.ALERTING || fromState == State.HACK_STOP) {
                    ShutdownDistraction();
                    currentState = toState;
                }
                break;
            case State.ALERTING:
                if (fromState == State.IDLE) {
                    Alert();
                    currentState = toState;
                }
                break;
            case State.HACK_START:
                if (fromState == State.IDLE || fromState == State.ALERTING || fromState == State.HACK_STOP) {

                    // Hacking out of an alert shuts its distraction first.
                    if (fromState == State.ALERTING) {
                        ShutdownDistraction();
                    }

                    HackAll();
                    currentState = toState;
                }
                break;
            case State.HACK_STOP:
                if (fromState == State.HACKED || fromState == State.HACK_START) {
                    DehackAll();
                    currentState = toState;
                }
                break;
            // HACKED is reached only from HACK_START, when a link animation finishes.
            case State.HACKED:
                if (fromState == State.HACK_START) {
                    currentState = toState;
                }
                break;
        }
    }

    #region Bio Object Method Overrides

    public override void OnEnable() {
        base.OnEnable();

        Actor.OnBeginUsingSmartObject += HandleActorOnBeginUsingSmartObject;

        BioHack.OnActivatedAnyHack += OnActivateHack;
        BioHack.OnDeactivateHack += OnDeactivateHack;

        if (linkedObjects != null) {
            for (int i = 0; i < linkedObjects.Length; ++i) {
                FuseBox.LinkedObject linkedObject = linkedObjects[i];
                if (linkedObject.link != null) {
                    if (linkedObject.link.PlayerDetectTrigger != null) {
                        linkedObject.link.PlayerDetectTrigger.OnTriggerEnterEventWithTrigger += HandlePlayerDetectTriggerOnTriggerEnterEvent;
                    }

                    linkedObject.link.OnAnimationFinished += HandleLinkedObjectAnimationFinished;
                }
            }

            if (startActive) { // force toggle off the linked objects
                Transition( State.HACK_START );
            }
        }
    }

    public override void OnDisable() {
        base.OnDisable();

        Actor.OnBeginUsingSmartObject -= HandleActorOnBeginUsingSmartObject;

        BioHack.OnActivatedAnyHack -= OnActivateHack;
        BioHack.OnDeactivateHack -= OnDeactivateHack;

        if (linkedObjects != null) {
            for (int i = 0; i < linkedObjects.Length; ++i) {
                FuseBox.LinkedObject linkedObject = linkedObjects[i];
                if (linkedObject != null && linkedObject.link != null) {
                    if (linkedObject.link.PlayerDetectTrigger != null) {
                        linkedObject.link.PlayerDetectTrigger.OnTriggerEnterEventWithTrigger -= HandlePlayerDetectTriggerOnTriggerEnterEvent;
                    }
                    linkedObject.link.OnAnimationFinished -= HandleLinkedObjectAnimationFinished;
                }
            }

            // Toggles every link back without sound when a hack is starting or done, and returns
            // the box to IDLE.
            if (currentState == State.HACKED || currentState == State.HACK_START) {
                // Done directly because the animation-finished handlers were removed above, so the
                // usual HACK_STOP to IDLE step could not complete.
                DehackAll(false);
                currentState = State.IDLE;
            }
        }
    }

    #endregion

    private void Update() {
        switch (currentState) {
            case State.ALERTING:
                if (timeLeft > 0) {
                    // Counts down with real time, not scaled game time, unlike the sequence timer
                    // below.
                    timeLeft -= TimeManager.RealtimeDeltaTime;

                } else {
                    Transition( State.IDLE );
                }

                break;
            case State.IDLE:
                if (this.linkedObjects != null) {
                    bool anyTimed = false;
                    for (int i = 0; i < linkedObjects.Length; ++i) {
                        FuseBox.LinkedObject linkedObject = linkedObjects[i];
                        if (linkedObject.link != null && linkedObject.useTime) {
                            anyTimed = true;
                            UpdateLinkedObjectTimer( linkedObject );
                        }
                    }

                    // On the frame the timer reaches the duration it wraps instead of advancing.
                    // For example, duration 5 and timer 5.03 gives 0.03.
                    if (anyTimed) {
                        if (sequenceTimer >= sequenceDuration) {
                            sequenceTimer = sequenceTimer % sequenceDuration;
                        } else {
                            sequenceTimer += Time.deltaTime;
                        }
                    }
                }

                break;
        }
    }

    /// <summary>
    /// Switches a timed link on inside its window and off outside it, toggling only when the
    /// current state differs, so calls every frame flip a link at most once per window edge.
    /// </summary>
    private void UpdateLinkedObjectTimer( LinkedObject linkedObject ) {
        // When timeOn is after timeOff the window wraps past the end of the sequence. For example,
        // timeOn 4 and timeOff 1 keep the link off from 1 to 4 and on otherwise.
        if (linkedObject.timeOn > linkedObject.timeOff) {
            if (sequenceTimer >= linkedObject.timeOff && sequenceTimer < linkedObject.timeOn) {
                if (linkedObject.link.IsCurrentlyActive()) {
                    linkedObject.link.Toggle();
                }
            } else {
                if (!linkedObject.link.IsCurrentlyActive()) {
                    linkedObject.link.Toggle();
                }
            }
        } else {
            // Plain window: for example, timeOn 1 and timeOff 3 have the link on from 1 up to 3.
            if (sequenceTimer >= linkedObject.timeOn && sequenceTimer < linkedObject.timeOff) {
                if (!linkedObject.link.IsCurrentlyActive()) {
                    linkedObject.link.Toggle();
                }
            } else {
                if (linkedObject.link.IsCurrentlyActive()) {
                    linkedObject.link.Toggle();
                }
            }
        }
    }

    #region Event Handlers

    /// <summary>
    /// Each link reports here, so the first animation to finish advances the state and later ones
    /// find nothing to do.
    /// </summary>
    private void HandleLinkedObjectAnimationFinished( bool active ) {
        if (currentState == State.HACK_START) {
            Transition( State.HACKED );
        } else if (currentState == State.HACK_STOP) {
            Transition( State.IDLE );
        }
    }

    private void HandlePlayerDetectTriggerOnTriggerEnterEvent( Collider other, RepubliqueTrigger trigger ) {
        if (currentState == State.IDLE) {
            Transition( State.ALERTING );

            // When the trigger belongs to a light link, the alert is also counted in the current
            // episode's stats.
            if (ProgressionMgr.StatTracker != null) {
                if (trigger != null && trigger.transform.parent != null) {
                    FuseBoxLinkedObject fblo = trigger.transform.parent.GetComponent<FuseBoxLinkedObject>();
                    if (fblo != null && fblo.objectType == FuseBoxLinkedObject.ObjectType.LIGHT) {
                        ProgressionMgr.StatTracker.CurrentEpisode.MetalDetectorsTripped++;
                    }
                }
            }
        }
    }

    private void HandleActorOnBeginUsingSmartObject( GameObject smartObject, Actor user ) {
        // Any actor using the box, player or not, requests IDLE, which Transition accepts only
        // from ALERTING or HACK_STOP.
        if (smartObject == this.gameObject) {
            Transition( State.IDLE );
        }
    }

    #endregion

    #region BioHacking
    private void OnActivateHack( BioHack bioHack ) {
        if (bioHack.gameObject == this.gameObject) {
            // Activating the hack on this box stops a hack that is in progress or done, and starts
            // one from any other state.
            if (currentState == State.HACKED || currentState == State.HACK_START) {
                Transition( State.HACK_STOP );
            } else {
                Transition( State.HACK_START );
            }
        }
    }

    private void OnDeactivateHack( BioHack bioHack ) {
        if (bioHack.gameObject == this.gameObject) {
            // Deactivation flips the same way: from HACK_STOP or IDLE it starts a hack, otherwise
            // it stops one.
            if (currentState == State.HACK_STOP || currentState == State.IDLE) {
                Transition( State.HACK_START );
            } else {
                Transition( State.HACK_STOP );
            }
        }
    }
    #endregion

    #region IDistractionSpawner methods
    public Distraction GetSpawnedDistraction() {
        return distraction;
    }
    #endregion

    #region Helper Methods

    /// <summary>
    /// Reuses one Distraction component across alerts, reinitialising it each time, and restarts
    /// the countdown.
    /// </summary>
    private void Alert() {
        if (this.distraction == null) {
            this.distraction = this.gameObject.AddComponent<Distraction>();
        }

        this.distraction.Init( distractRadius, this.distractUseTriggers, this.distractLookAtTime, Distraction.ConvertLegacyAnimationSetting( this.distractReactionType ), this.distractMoodType, this.suspicionWeight, this.distractionAudioCueSheet, this.distractionAudioCueName, this.distractionDeactivateCueName, this.distractionSoundPosition );
        timeLeft = distractDuration;
    }

    /// <summary>
    /// Disables the distraction but keeps the component, so GetSpawnedDistraction still returns it
    /// afterwards.
    /// </summary>
    private void ShutdownDistraction() {
        if (this.distraction != null) {
            this.distraction.DisableDistraction();
        }
    }

    private void DehackAll() {
        DehackAll( true );
    }

    /// <summary>
    /// Toggle flips each link, so this restores the links only when it follows a HackAll; the hack
    /// itself is switched off too.
    /// </summary>
    private void DehackAll( bool playSoundEffects ) {
        for (int i = 0; i < linkedObjects.Length; ++i) {
            FuseBox.LinkedObject linkedObject = linkedObjects[i];
            if (linkedObject != null && linkedObject.link != null) {
                linkedObject.link.Toggle( playSoundEffects );
            }
        }

        if (this.BioHack != null) {
            (BioHack as ToggleHack).ToggleHackActivate( false );
        }
    }

    /// <summary>
    /// Flips every link and switches the hack on; HackAll and DehackAll stay paired through the
    /// HACK_START and HACK_STOP states.
    /// </summary>
    private void HackAll() {
        for (int i = 0; i < linkedObjects.Length; ++i) {
            FuseBox.LinkedObject linkedObject = linkedObjects[i];
            if (linkedObject.link != null) {
                linkedObject.link.Toggle();
            }
        }

        if (this.BioHack != null) {
            (BioHack as ToggleHack).ToggleHackActivate( true );
        }
    }

    #endregion
}
