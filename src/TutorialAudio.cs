/*
 * Plays a cue as a sound effect or as character dialog when it is fired by RepubliqueTriggers, by
 * a BioHack activating or deactivating, or by an ObjectOnScreen view. Progression restrictions can
 * gate it. OnEnable subscribes to those sources and OnDisable unsubscribes. Every path ends in
 * PlayEvent, which notifies OnTriggeredEvent, stops the dialog of the listed other events, plays
 * the cue by character, and may request a music stream. Dialog players are held with AddRef and
 * released once finished, or stopped on a new play, a cancel or destroy.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Event to play a sound or dialog when the player enters a trigger, or a hack
/// is activated.  Also allows the event to be canceled when another event is
/// triggered.
/// </summary>
public class TutorialAudio : MonoBehaviour
{
	private enum Character
	{
		SoundEffect, // No dialog character (i.e., a sound effect)
        /// <summary>
        /// Only a RepubliqueTrigger passes an actor into PlayEvent; the hack and view paths pass
        /// null.
        /// </summary>
        WhoeverTriggered, // Could be anyone, but the script has to be a RepubliqueTrigger in order for us to find out who it was.
		Hope,
		Cooper,
		Other
	}

    private delegate void OnTriggeredEventHandler();

	#region Variables

	[SerializeField] private string cueName;    //which cue/dialog cue will be played
    [SerializeField] private string cueSheet;   //in which sheet the cue is
    [SerializeField] private Transform transformToPlayAt;  //the transform specifying the position where to play; if empty, event's position
	[SerializeField] private Character dialogCharacter;     //which character will talk
    [SerializeField] private ProgressionRestrictions _progressionRestrictions = null;
	/// <summary>
	/// Applies to sound effects and non-local dialog; the local Voice path does not receive it.
	/// </summary>
	[SerializeField] private AudioCuePlayer.PlaySpeedMatch playSpeedMatch = AudioCuePlayer.PlaySpeedMatch.AlwaysContinue;
	[SerializeField] private string musicStreamName;    // What music stream to play with this tutorial?

    /// <summary>
    /// Each listed entry is used without a null check when this event plays, so entries must not be
    /// null.
    /// </summary>
    [SerializeField, Tooltip("If provided, this event will be cancelled if another event from the supplied list is triggered.  e.g BEH or ANA1.")]
    private List<TutorialAudio> audioToCancelWhenTriggered;
    /// <summary>
    /// When false, no requester is made and OnDestroy skips Dispose.
    /// </summary>
    [SerializeField] private bool preloadCueSheet = true;
	[SerializeField] private AudioStream.PriorityType musicStreamPriority = AudioStream.PriorityType.Low;

    // This specifies one or more triggers that have to be entered by a player
    // to play the event
    [SerializeField] private RepubliqueTrigger[] firedByTriggers;
    [SerializeField] private BioHack firedByHack;
    /// <summary>
    /// Chooses whether the hack's activation or deactivation event fires this audio;
    /// RegisterDelegates and UnregisterDelegates both read it to pick the same event.
    /// </summary>
    [SerializeField] private bool isFiredOnHack = false;
    [SerializeField] private ObjectOnScreen objectOnScreen = null;
    /// <summary>
    /// Affects only the hack source; triggers keep firing, and the view source unsubscribes after
    /// one play regardless.
    /// </summary>
    [SerializeField] private bool _playOnlyOnce = true;

    /// <summary>
    /// Holds only dialog players; sound effects are never stored, so they cannot be stopped or
    /// canceled here.
    /// </summary>
    private AudioCuePlayer audioCuePlayer;
    private CueSheetRequester requester;
    /// <summary>
    /// True only when the last RequestStream call in PlayEvent returned true; OnDestroy reads it.
    /// </summary>
    private bool requestedMusic;

    #endregion

    #region Events
    
    /// <summary>
    /// Invoked first in PlayEvent; RegisterDelegates adds the restrictions' OnSatisfied so each
    /// play reports back to them.
    /// </summary>
    private event OnTriggeredEventHandler OnTriggeredEvent;  // Called when the TutorialAudio is played

    #endregion

    #region Unity Methods

    private void Awake()
    {
        requestedMusic = false;
    }

    private void Start()
    {
        if (preloadCueSheet)
        {
            // Sound effects preload through an audio sheet requester, and every dialog character
            // uses a dialog one.
            if (this.dialogCharacter == Character.SoundEffect)
            {
                this.requester = new AudioCueSheetRequester(cueSheet, true);
            }
            else
            {
                this.requester = new DialogCueSheetRequester(cueSheet, true);
            }
        }
    }

	/// <summary>
	/// Logs errors for a WhoeverTriggered setup that has hack or view sources, which supply no
	/// actor, or that has no triggers at all.
	/// </summary>
	private void Validate()
	{
        if (this.dialogCharacter == Character.WhoeverTriggered)
        {
            if (firedByHack != null || objectOnScreen != null)
            {
                Debug.LogError(string.Format("[TutorialAudio] Event with cue {0} is set to play dialog on the actor that triggered, but this can be triggered by hacks or viewable objects!", cueName), this);
            }

            if (firedByTriggers == null || firedByTriggers.Length < 1)
            {
                Debug.LogError(string.Format("[TutorialAudio] Event with cue {0} is set to play dialog on the actor that triggered, but there are no firedByTriggers specified!", cueName), this);
            }
        }
	}

    private void Update()
    {
        // A finished cue is only released here, not stopped, which drops this component's
        // reference.
        if (audioCuePlayer != null && audioCuePlayer.IsFinishedOrStopped())
        {
            this.ReleaseCuePlayer();
        }
    }

    private void OnDestroy()
    {
        if (this.requester != null)
        {
            this.requester.Dispose();
        }

        this.StopCuePlayer();
        // Sends a second RequestStream for the same stream, with the last argument false, only if
        // the earlier request succeeded.
        if (requestedMusic)
        {
            AudioStreamController.RequestStream(musicStreamName, true, ((int)musicStreamPriority), false);
        }
    }

    private void OnEnable()
    {
        this.RegisterDelegates();
    }

    private void OnDisable()
    {
        this.UnregisterDelegates();
    }

    #endregion

    #region Trigger setup

    /// <summary>
    /// Any subscription added here must be removed in UnregisterDelegates, so both walk the same
    /// sources.
    /// </summary>
    private void RegisterDelegates()
    {
        if (this.firedByTriggers != null)
        {
            for (int i = 0; i < firedByTriggers.Length; i++)
            {
                if (firedByTriggers[i] != null)
                {
                    firedByTriggers[i].OnTriggerEnterEvent += OnRepubliqueTriggerEnter;
                }
            }
        }

        // Check to see if the hackable is deactivated programatically or not by the user.
        if (firedByHack != null)
        {
            if (isFiredOnHack)
            {
                firedByHack.OnActivatedEvent += OnHackStateChanged;
            }
            else
            {
                firedByHack.OnDeactivatedEvent += OnHackStateChanged;
            }
        }

        if (objectOnScreen != null)
        {
            // A view reuses the hack handler, so it gets the same restriction check and passes no
            // actor.
            objectOnScreen.OnViewed += OnHackStateChanged;
        }

        if (_progressionRestrictions != null)
        {
            this.OnTriggeredEvent += _progressionRestrictions.OnSatisfied;
        }
    }

    private void UnregisterDelegates()
    {
        if (this.firedByTriggers != null)
        {
            for (int i = 0; i < firedByTriggers.Length; i++)
            {
                if (firedByTriggers[i] != null)
                {
                    firedByTriggers[i].OnTriggerEnterEvent -= OnRepubliqueTriggerEnter;
                }
            }
        }

        if (this.firedByHack != null)
        {
            if (isFiredOnHack)
            {
                firedByHack.OnActivatedEvent -= OnHackStateChanged;
            }
            else
            {
                firedByHack.OnDeactivatedEvent -= OnHackStateChanged;
            }
        }
        if (objectOnScreen != null)
        {
            objectOnScreen.OnViewed -= OnHackStateChanged;
        }

        if (_progressionRestrictions != null)
        {
            this.OnTriggeredEvent -= _progressionRestrictions.OnSatisfied;
        }
    }

    /// <summary>
    /// Handles both hack events and views; it checks the restrictions before PlayEvent.
    /// </summary>
    private void OnHackStateChanged()
    {
        if (_progressionRestrictions == null || _progressionRestrictions.IsSatisfied())
        {
            PlayEvent(null);

            // Unsubscribes and clears firedByHack, so later hack events and UnregisterDelegates
            // both skip the hack.
            if (this.firedByHack != null && _playOnlyOnce)
            {
                if (this.isFiredOnHack)
                {
                    this.firedByHack.OnActivatedEvent -= this.OnHackStateChanged;
                }
                else
                {
                    this.firedByHack.OnDeactivatedEvent -= this.OnHackStateChanged;
                }

                this.firedByHack = null;
            }

            // The view subscription is always dropped after one play.
            if (this.objectOnScreen != null)
            {
                this.objectOnScreen.OnViewed -= this.OnHackStateChanged;
                // Checked after PlayEvent has called OnSatisfied; if the restrictions are now
                // unsatisfied, the ObjectOnScreen component is destroyed.
                if (_progressionRestrictions != null && !_progressionRestrictions.IsSatisfied())
                {
                    Destroy(this.objectOnScreen);
                    this.objectOnScreen = null;
                }
            }
        }
    }

    /// <summary>
    /// Any actor can fire it, not only the player; a collider without an actor is ignored.
    /// </summary>
    private void OnRepubliqueTriggerEnter(Collider other)
    {
        Actor actor = Actor.GetActorFromCollider(other, true);
        if (actor != null)
        {
            PlayEventCheckRestrictions(actor);
        }
    }
    #endregion
    
    #region Private Methods

    /// <summary>
    /// Order matters: restrictions are notified first, listed events are canceled next, and this
    /// event's cue starts last.
    /// </summary>
    private void PlayEvent(Actor triggeredActor)
    {
        if (this.OnTriggeredEvent != null)
        {
            this.OnTriggeredEvent();
        }

        StopTutorialAudioOnCancelList();

        switch (this.dialogCharacter)
        {
            case Character.SoundEffect:
                PlaySoundEffect();
                break;

            case Character.WhoeverTriggered:
                // With no triggering actor, the voice is null and the dialog plays at this event's
                // position instead.
                Voice voice = triggeredActor != null ? triggeredActor.GetVoice() : null;
                PlayDialog(voice);
                break;

            case Character.Hope:
                Actor player = Actor.GetPlayer();
                Voice playerVoice = player != null ? player.GetVoice() : null; // always play Hope locally
                PlayDialog(playerVoice);
                break;

            case Character.Cooper:
                // Cooper speaks through the camera manager's voice.
                PlayDialog(BioCamManager.Instance.CameraVoice);
                break;

            case Character.Other:
                PlayDialog(null);
                break;
        }

        if (!string.IsNullOrEmpty(musicStreamName))
        {
            // Overwritten on every play, so it records only the latest request's result.
            requestedMusic = AudioStreamController.RequestStream(musicStreamName, true, ((int)musicStreamPriority), true);
        }
    }

    /// <summary>
    /// Public entry point that applies the same restriction check as the internal handlers.
    /// </summary>
    public void PlayEventCheckRestrictions(Actor triggeredActor)
    {
        if (_progressionRestrictions == null || _progressionRestrictions.IsSatisfied())
        {
            PlayEvent(triggeredActor);
        }
    }

    private Vector3 GetSoundPosition()
    {
        return transformToPlayAt != null ? transformToPlayAt.position : transform.position;
    }

    private void PlaySoundEffect()
    {
        AudioCuePlayer.PlayAudioCue(this.cueSheet, this.cueName, GetSoundPosition(), playSpeedMatch);
    }

    private void PlayDialog(Voice voice)
    {
        // Stops any dialog this event already holds, so only one dialog player is held at a time.
        StopCuePlayer();

        if (voice != null)
        {
            // local playing
            this.audioCuePlayer = voice.PlayDialog(this.cueSheet, this.cueName, true, true);
            if (this.audioCuePlayer != null)
            {
                this.audioCuePlayer.AddRef();
            }
        }
        else
        {
            // non-local playing
            this.audioCuePlayer = DialogManager.PlayDialog(this.cueSheet, this.cueName, GetSoundPosition(), playSpeedMatch, DialogEngine.SubtitleDisplayOption.Standard, null);
            if (this.audioCuePlayer != null)
            {
                this.audioCuePlayer.AddRef();
            }
        }
    }

    private void StopTutorialAudioOnCancelList()
    {
        if (this.audioToCancelWhenTriggered != null)
        {
            for (int i = 0; i < this.audioToCancelWhenTriggered.Count; i++)
            {
                TutorialAudio triggeredClip = this.audioToCancelWhenTriggered[i];
                // Stops only the other event's held dialog; its sound effects and music requests
                // are untouched.
                triggeredClip.StopCuePlayer();
            }
        }
    }

    /// <summary>
    /// StopAndRelease halts playback, unlike ReleaseCuePlayer, which only drops the reference to a
    /// cue that has finished.
    /// </summary>
    private void StopCuePlayer()
    {
        AudioCuePlayer.StopAndRelease(ref this.audioCuePlayer);
    }

    private void ReleaseCuePlayer()
    {
        AudioCuePlayer.Release(ref this.audioCuePlayer);
    }

    #endregion
}
