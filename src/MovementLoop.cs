using UnityEngine;

/// <summary>
/// A looping movement sound, such as a camera servo: it starts with a start cue once the speed
/// passes the start threshold, follows the speed with its volume and pitch, and ends with the
/// end cue once the speed has stayed under the stop threshold for the stop delay.
/// </summary>
public class MovementLoop
{
	private readonly float startThreshold;
	private readonly float stopThreshold;
	private readonly float stopDelay;
	private readonly string cueSheet;
	private readonly string loopCue;
	private readonly string startCue;
	private readonly string stopCue;
	private readonly AudioCuePlayer.PlaySpeedMatch playSpeedMatch;
	private readonly float minVolume;
	private readonly float volumeMinSpeed;
	private readonly float volumeMaxSpeed;
	private readonly float minPitch;
	private readonly float maxPitch;
	private readonly float pitchMinSpeed;
	private readonly float pitchMaxSpeed;
	private readonly bool pitchFollowsSpeed;

	private AudioCuePlayer loopPlayer;
	private bool moving;
	private float timeBelowStop;
	private float pitch;

	public MovementLoop(float startThreshold, float stopThreshold, float stopDelay, string cueSheet, string loopCue, string startCue, string stopCue,
		AudioCuePlayer.PlaySpeedMatch playSpeedMatch, float minVolume, float volumeMinSpeed, float volumeMaxSpeed)
		: this(startThreshold, stopThreshold, stopDelay, cueSheet, loopCue, startCue, stopCue, playSpeedMatch, minVolume, volumeMinSpeed, volumeMaxSpeed, 0f, 0f, 0f, 1f, false)
	{
	}

	public MovementLoop(float startThreshold, float stopThreshold, float stopDelay, string cueSheet, string loopCue, string startCue, string stopCue,
		AudioCuePlayer.PlaySpeedMatch playSpeedMatch, float minVolume, float volumeMinSpeed, float volumeMaxSpeed,
		float minPitch, float maxPitch, float pitchMinSpeed, float pitchMaxSpeed)
		: this(startThreshold, stopThreshold, stopDelay, cueSheet, loopCue, startCue, stopCue, playSpeedMatch, minVolume, volumeMinSpeed, volumeMaxSpeed, minPitch, maxPitch, pitchMinSpeed, pitchMaxSpeed, true)
	{
	}

	private MovementLoop(float startThreshold, float stopThreshold, float stopDelay, string cueSheet, string loopCue, string startCue, string stopCue,
		AudioCuePlayer.PlaySpeedMatch playSpeedMatch, float minVolume, float volumeMinSpeed, float volumeMaxSpeed,
		float minPitch, float maxPitch, float pitchMinSpeed, float pitchMaxSpeed, bool pitchFollowsSpeed)
	{
		this.startThreshold = startThreshold;
		this.stopThreshold = stopThreshold;
		this.stopDelay = stopDelay;
		this.cueSheet = cueSheet;
		this.loopCue = loopCue;
		this.startCue = startCue;
		this.stopCue = stopCue;
		this.playSpeedMatch = playSpeedMatch;
		this.minVolume = minVolume;
		this.volumeMinSpeed = volumeMinSpeed;
		this.volumeMaxSpeed = volumeMaxSpeed;
		this.minPitch = minPitch;
		this.maxPitch = maxPitch;
		this.pitchMinSpeed = pitchMinSpeed;
		this.pitchMaxSpeed = pitchMaxSpeed;
		this.pitchFollowsSpeed = pitchFollowsSpeed;
	}

	/// <summary>
	/// Sets the loop's pitch; a loop whose pitch follows the speed overrides it on its next Update.
	/// </summary>
	public void SetPitch(float pitch)
	{
		this.pitch = pitch;
		if (loopPlayer != null)
		{
			loopPlayer.SetPitch(pitch);
		}
	}

	public void Update(float speed, float deltaTime)
	{
		if (!moving)
		{
			if (speed > startThreshold)
			{
				moving = true;
				timeBelowStop = 0f;
				AudioCuePlayer.PlayAudioCue(cueSheet, startCue, Vector3.zero, 1f, pitch, playSpeedMatch);
				loopPlayer = AudioCuePlayer.PlayAudioCue(cueSheet, loopCue, Vector3.zero, 1f, pitch, playSpeedMatch);
			}
		}
		else if (speed <= stopThreshold)
		{
			timeBelowStop += deltaTime;
			if (timeBelowStop >= stopDelay)
			{
				Stop(false);
				return;
			}
		}
		else
		{
			timeBelowStop = 0f;
		}

		if (moving && loopPlayer != null)
		{
			float volumeT = Mathf.InverseLerp(volumeMinSpeed, volumeMaxSpeed, speed);
			loopPlayer.SetVolume(Mathf.Lerp(minVolume, 1f, volumeT));
			if (pitchFollowsSpeed)
			{
				pitch = Mathf.Lerp(minPitch, maxPitch, Mathf.InverseLerp(pitchMinSpeed, pitchMaxSpeed, speed));
				loopPlayer.SetPitch(pitch);
			}
		}
	}

	/// <summary>
	/// Ends the loop. Unless immediate, the end cue plays.
	/// </summary>
	public void Stop(bool immediate)
	{
		if (!moving)
		{
			return;
		}
		moving = false;
		timeBelowStop = 0f;
		AudioCuePlayer.StopAndRelease(ref loopPlayer);
		if (!immediate)
		{
			AudioCuePlayer.PlayAudioCue(cueSheet, stopCue, Vector3.zero, 1f, pitch, playSpeedMatch);
		}
	}
}
