/*
 * Once set up with Init, acts as an active distraction. It plays and holds an activation sound
 * loop, adds a reference to each detection trigger so their colliders turn on, and counts itself
 * in episode stats. TargetWithinRange decides whether an actor is affected, using one of three
 * sources: the actors recorded on the first FixedUpdate after Init, the triggers, or distance
 * within the noise radius. DisableDistraction plays the deactivation cue, releases the trigger
 * references and destroys the component. OnDestroy then stops the loop and unregisters the despawn
 * callback. Other code reads the mood, suspicion weight, look-at time and reaction animation.
 */
using System.Collections.Generic;
using UnityEngine;

public class Distraction : MonoBehaviour {

    public enum ReactionType { UseComputer, PressButtonAbove, Startled }

    private bool _distractionEnabled;

    private bool _activationCheckPerformed;
    private bool _onlyEffectActorsAroundDuringActivation;

    /// <summary>
    /// The radius is stored squared so range checks compare against sqrMagnitude without a square
    /// root; for example, a radius of 5 is stored as 25.
    /// </summary>
    private float _sqrNoiseRadius;
    private float _lookAtTime;

    private string _audioCueSheet;
    private string _deactivationCueName;

    private Vector3 _soundPosition;

    private List<CharacterDetectionTrigger> _triggers;

    private List<Actor> _actorsAroundDuringActivation;

    private Actor.Mood _moodType;
    private SuspicionGauge.SuspicionWeight _suspicionWeight;

    private AudioCuePlayer _activeLoop;

    private IInteractAnimId _reactionType;

    public bool OnlyEffectActorsAroundDuringActivation {
        get {
            return _onlyEffectActorsAroundDuringActivation;
        } set {
            _onlyEffectActorsAroundDuringActivation = value;
        }
    }

    public Actor.Mood MoodType {
        get {
            return _moodType;
        }
    }

    public SuspicionGauge.SuspicionWeight SuspicionWeight {
        get {
            return _suspicionWeight;
        }
    }

    private void Awake() {
        // Registered in Awake and removed in OnDestroy, bracketing the component's whole lifetime.
        Blackboard.RegisterForDespawnDelegate(OnGameObjectDespawned);
    }

    public void Init(float noiseRadius, List<CharacterDetectionTrigger> triggers, float lookAtTime,
        IInteractAnimId reactionType, Actor.Mood moodType, SuspicionGauge.SuspicionWeight suspicionWeight) {
        // The short overload passes no audio data, so PlayDeactivationSound later skips the cue,
        // and the sound position falls back to this object's position.
        Init(noiseRadius, triggers, lookAtTime, reactionType, moodType, suspicionWeight, null, null, null, null);
    }

    public void Init(float noiseRadius, List<CharacterDetectionTrigger> triggers, float lookAtTime,
        IInteractAnimId reactionType, Actor.Mood moodType, SuspicionGauge.SuspicionWeight suspicionWeight,
        string audioCueSheet, string activationCueName, string deactivationCueName, Transform soundPosition) {

        _sqrNoiseRadius = noiseRadius * noiseRadius;

        _triggers = triggers;

        _lookAtTime = lookAtTime;

        _reactionType = reactionType;

        _moodType = moodType;
        _suspicionWeight = suspicionWeight;

        // The position is read once here, so later movement of the given transform is not
        // followed.
        _soundPosition = soundPosition != null ? soundPosition.position : transform.position;

        _activeLoop = AudioCuePlayer.PlayAudioCue(audioCueSheet, activationCueName, _soundPosition);
        if (_activeLoop != null) {
            // The held loop is stopped and released by StopAndRelease in OnDestroy.
            _activeLoop.Hold();
        }
        _audioCueSheet = audioCueSheet;
        _deactivationCueName = deactivationCueName;

        // Each Init adds one reference per trigger and DestroySelf releases one, keeping each
        // trigger's count balanced; null triggers are removed from the list.
        CharacterDetectionTrigger.AddRefToTriggers(ref _triggers, true);

        ProgressionMgr.StatTracker.CurrentEpisode.DistractionsUsed++;

        _actorsAroundDuringActivation = new List<Actor>();
        _distractionEnabled = true;
        // Clearing this flag makes the next FixedUpdate take a new snapshot of nearby actors.
        _activationCheckPerformed = false;
    }

    public void DisableDistraction() {
        PlayDeactivationSound();

        DestroySelf();
    }

    private void DestroySelf() {
        CharacterDetectionTrigger.AddRefToTriggers(ref _triggers, false);
        _triggers = null;
        // The component is disabled before Destroy, which takes effect at the end of the frame, so
        // FixedUpdate does not run again in between.
        enabled = false;

        Destroy(this);
    }

    private void OnDestroy() {
        AudioCuePlayer.StopAndRelease(ref _activeLoop);

        Blackboard.RemoveFromDespawnDelegate(OnGameObjectDespawned);
    }

    private void OnGameObjectDespawned(GameObject obj) {
        Actor a = obj.GetComponent<Actor>();
        if (a != null) {
            // Despawned actors are dropped from the activation snapshot.
            _actorsAroundDuringActivation.Remove(a);
        }
    }

    private void PlayDeactivationSound() {
        if (!string.IsNullOrEmpty(_audioCueSheet) && !string.IsNullOrEmpty(_deactivationCueName)) {
            AudioCuePlayer.PlayAudioCue(_audioCueSheet, _deactivationCueName, _soundPosition, AudioCuePlayer.PlaySpeedMatch.AlwaysContinue);
        }
    }

    private void FixedUpdate() {
        // Runs once per Init: with triggers, their current contents are merged without duplicates;
        // without triggers, every actor inside the noise radius is gathered.
        if (!_activationCheckPerformed) {
            if (_triggers != null && _triggers.Count > 0) {
                for (int i = 0; i < _triggers.Count; i++) {
                    CharacterDetectionTrigger trigger = _triggers[i];
                    if (trigger != null) {
                        _actorsAroundDuringActivation.AddUniqueRange(_triggers[i].CharactersInTrigger);
                    }
                }
            } else {
                if (Actor.allActors != null) {
                    for (int i = 0; i < Actor.allActors.Count; i++) {
                        if (IsInRadiusFallback(Actor.allActors[i])) {
                            _actorsAroundDuringActivation.AddUnique(Actor.allActors[i]);
                        }
                    }
                }
            }

            _activationCheckPerformed = true;
        }
    }

    public bool IsEnabledAndPerceptible() {
        return _distractionEnabled;
    }

    public bool TargetWithinRange(Actor targetActor) {
        bool targetWithinRange;

        // Order of precedence: the activation snapshot if that flag is set, otherwise the triggers
        // (which also apply each trigger's restrictions), otherwise the radius.
        if (_onlyEffectActorsAroundDuringActivation) {
			targetWithinRange = _actorsAroundDuringActivation.Contains(targetActor);
        } else if (_triggers != null && _triggers.Count > 0) {
			targetWithinRange = IsInTriggers(targetActor);
        } else {
			targetWithinRange = IsInRadiusFallback(targetActor);
        }

        return targetWithinRange;
    }

    private bool IsInTriggers(Actor targetActor) {
		bool containsActor = false;
        for (int i = 0; i < _triggers.Count; i++) {
            CharacterDetectionTrigger trigger = _triggers[i];
            if (trigger != null && trigger.ContainsActor(targetActor)) {
                containsActor = true;
                break;
            }
        }
		return containsActor;
    }

    private bool IsInRadiusFallback(Actor targetActor) {
        // The comparison is strict, so an actor exactly on the radius is out; with radius 5, an
        // actor 3 and 4 units away on two axes gives 25, which is not less than 25.
        return (targetActor.transform.position - transform.position).sqrMagnitude < _sqrNoiseRadius;
    }

    public float GetLookAtTime() {
        return _lookAtTime;
    }

    public IInteractAnimId GetReactionType() {
        return _reactionType;
    }

    /// <summary>
    /// Maps the older enum onto animation types; any value not listed falls through default to
    /// Startled.
    /// </summary>
    public static IInteractAnimId ConvertLegacyAnimationSetting(ReactionType reactionType) {
        AnimHashes.AnimationType animationType;
        switch (reactionType) {
            case ReactionType.UseComputer:
                animationType = AnimHashes.AnimationType.Computer;
                break;
            case ReactionType.PressButtonAbove:
                animationType = AnimHashes.AnimationType.Button_High;
                break;
            default:
            case ReactionType.Startled:
                animationType = AnimHashes.AnimationType.Startled;
                break;
        }

        return InteractAnimConverter.Convert(animationType);
    }
}
