using UnityEngine;

/// <summary>
/// Shared base for hacks. It provides cue playback from the UI_NETWORK sheet and pushes progress
/// and timer values into the hack widget.
/// </summary>
public abstract class BaseHack : MonoBehaviour
{
	protected const string hackSoundCueSheet = "UI_NETWORK";
	protected const string defaultSuccessLoopCue = "UI_Hack_Loop";
	protected const string defaultSuccessCue = "UI_Hack_Computer_Success";
	protected const string defaultFailCue = "UI_Hack_Denied";
	protected const string hackClickCue = "UI_Hack_Click";
	protected const string batteryAlertAudioCue = "UI_Battery_Alert";
	protected const string defaultDoorSuccessCue = "UI_Hack_Lock_Success";
	protected const string defaultCameraSuccessCue = "UI_Hack_Camera_Success";
	// deliberately not used as of writing because it was the same as the default computer success cue
	protected const string defaultDistractionSuccessCue = "UI_Hack_Computer_Success";

	/// <summary>
	/// Loop pitch runs from 0 at no progress to 600 at full progress, e.g. progress 0.5 gives 300.
	/// </summary>
	protected const float hackingLoopPitchModifier = 600f;
	protected const float loopInitialPitch = 0f;

	protected bool pitchUp = true;

	[SerializeField]
	protected float hackLifetime;

	protected float originalHackLifeTime;

	protected float timeLeftInCurrentState;

	[SerializeField]
	protected float hackStartTime = 0.5f;

	protected bool buttonPressed;

	protected bool buttonPressRegisteredAsHold;

	// protected so derived classes have access
	// needs to be settable by AbilityUses
	protected UIHackWidget hackWidget;


	[SerializeField]
	protected string hackSuccessLoopCue;

	[SerializeField]
	protected string hackSuccessCue;

	[SerializeField]
	protected string hackFailCue;

	protected AudioCuePlayer loopCuePlayer;

	protected bool hasBeenInitialized;

	protected bool playedTimerExpireSound;


	protected float OriginalHackLifeTime
	{
		get
		{
			return originalHackLifeTime;
		}
	}

	// this works for now
	public UIHackWidget HackWidget
	{
		get
		{
			return hackWidget;
		}
	}

	// this works for showing completed state where the suer did a successful hack
	protected bool HasBeenInitialized
	{
		get
		{
			return hasBeenInitialized;
		}
	}


	protected void PlayHackLoop()
	{
		// start the looping sound
		if (loopCuePlayer != null)
		{
			// Reusing the existing player keeps one loop per hack. The AddRef from first creation
			// is released by StopAndRelease.
			loopCuePlayer.RestartNewCue(hackSuccessLoopCue);
		}
		else
		{
			loopCuePlayer = AudioCuePlayer.PlayAudioCue(hackSoundCueSheet, hackSuccessLoopCue, transform.position, AudioCuePlayer.PlaySpeedMatch.AlwaysContinue);
			AudioCuePlayer.AddRef(loopCuePlayer);
		}
	}

	/// <summary>
	/// StopAndRelease clears loopCuePlayer through ref, so the next PlayHackLoop creates a fresh
	/// player.
	/// </summary>
	protected virtual void StopHackLoop()
	{
		// stop the loop
		AudioCuePlayer.StopAndRelease(ref loopCuePlayer);
	}

	protected void DenyLevel()
	{
		StopHackLoop();
	}


	protected void PlaySuccessSound()
	{
		AudioCuePlayer.PlayAudioCue(hackSoundCueSheet, hackSuccessCue, transform.position, AudioCuePlayer.PlaySpeedMatch.AlwaysContinue);
	}

	protected void PlayClickSound()
	{
		//It appears that the hack widget now takes care of its own key sounds, leaving this here in case it was a mistake
		AudioCuePlayer.PlayAudioCue(hackSoundCueSheet, hackClickCue, transform.position, AudioCuePlayer.PlaySpeedMatch.AlwaysContinue);
	}

	protected void PlayFailSound()
	{
		// playing this sound without checking canplay
        AudioCuePlayer.PlayAudioCue(hackSoundCueSheet, hackFailCue, transform.position, AudioCuePlayer.PlaySpeedMatch.AlwaysContinue);
	}

	protected void PlayBatteryFailSound()
	{
		AudioCuePlayer.PlayAudioCue(hackSoundCueSheet, batteryAlertAudioCue, transform.position, AudioCuePlayer.PlaySpeedMatch.AlwaysContinue);
	}

	protected virtual bool CanActivate()
	{
		// The result can be true only in Network control state with the network mode idle.
		return (NetworkMode.Instance.ControlState == NetworkMode.UserControlState.Network
					|| NetworkMode.Instance.ControlState == NetworkMode.UserControlState.Gameplay)

					&& NetworkMode.Instance.ControlState == NetworkMode.UserControlState.Network
					&& NetworkMode.Instance.state == NetworkMode.State.IDLE;
	}

    /// <summary>
    /// timeLeftInCurrentState counts down and is not clamped. totalTime must be nonzero and
    /// hackWidget set. Example: total 2, 0.5 left gives 0.25, which is the progress when forward
    /// and 0.75 otherwise.
    /// </summary>
    protected void UpdateProgressTimer(float deltaTime, float totalTime, bool forward)
    {
        timeLeftInCurrentState -= deltaTime;
        
        float currentNormalized = timeLeftInCurrentState / totalTime;
        float progress = forward ? currentNormalized : 1f - currentNormalized;
        hackWidget.UpdateProgress(progress);
        
        //make the timebar smooth update, not snapping to progress
        hackWidget.UpdateTimer(currentNormalized);

        // Pitch changes only while the loop is actually playing and pitchUp is set.
        if (pitchUp && loopCuePlayer != null && loopCuePlayer.Status == CriAtomSource.Status.Playing)
        {
            loopCuePlayer.Pitch = Mathf.Lerp(loopInitialPitch, hackingLoopPitchModifier, progress);
        }
    }
}
