/*
 * Plays sound-effect and dialog cues from two cue sheets, at sfxSource when it is set and
 * otherwise at this object's position. The sheet requesters are created in Awake, requested in
 * Start and disposed in OnDestroy. One-shot cues and dialog are started and then left alone. State
 * cues are held in two slots: a new state cue pushes the current one into the secondary slot,
 * stopping whatever was there, so at most two overlap. Update frees slots whose players have
 * stopped.
 */
using UnityEngine;

public class AnimatorCuePlayer : MonoBehaviour
{
	[UnityEngine.Serialization.FormerlySerializedAs("cueSheet")]
	[SerializeField] string sfxCueSheet = default;
	[SerializeField] string dialogCueSheet = default;
	[UnityEngine.Serialization.FormerlySerializedAs("playAt")]
	[SerializeField] Transform sfxSource = default;
	[SerializeField] Voice voice = default;

	AudioCuePlayer primaryStateCuePlayer;
	AudioCuePlayer secondaryStateCuePlayer;
	CueSheetRequester sfxRequest;
	CueSheetRequester voRequest;

	void Awake()
	{
		sfxRequest = new AudioCueSheetRequester(sfxCueSheet, false);
		voRequest = new DialogCueSheetRequester(dialogCueSheet, false);
	}

	void Start()
	{
		sfxRequest.Request();
		voRequest.Request();
	}

	void OnDestroy()
	{
		AudioCuePlayer.StopAndRelease(ref primaryStateCuePlayer);
		AudioCuePlayer.StopAndRelease(ref secondaryStateCuePlayer);
		sfxRequest.Dispose();
		voRequest.Dispose();
	}

	void Update()
	{
		AudioCuePlayer.ReleaseIfStopped(ref primaryStateCuePlayer);
		AudioCuePlayer.ReleaseIfStopped(ref secondaryStateCuePlayer);
	}

	public void PlayDialog(string cueName)
	{
		if( voice != null )
		{
			voice.PlayDialog(dialogCueSheet, cueName, true);
		}
		else
		{
			// With no Voice assigned, dialog goes straight to DialogManager with a standard
			// subtitle option.
			var playPosition = sfxSource != null ? sfxSource.position : transform.position;
			DialogManager.PlayDialog(dialogCueSheet, cueName, playPosition, AudioCuePlayer.PlaySpeedMatch.MatchPause, DialogEngine.SubtitleDisplayOption.Standard, null);
		}
	}

	public void PlayCue(string cueName)
	{
		var playPosition = sfxSource != null ? sfxSource.position : transform.position;
		AudioCuePlayer.PlayAudioCue(sfxCueSheet, cueName, playPosition);
	}
	
	public void PlayStateCue(string cueName)
	{
		// Handing the playing cue to the secondary slot lets it keep sounding while the new one
		// starts, and only the older secondary cue is cut off.
		if(primaryStateCuePlayer != null)
		{
			AudioCuePlayer.StopAndRelease(ref secondaryStateCuePlayer);
			secondaryStateCuePlayer = primaryStateCuePlayer;
			primaryStateCuePlayer = null;
		}

		var playPosition = sfxSource != null ? sfxSource.position : transform.position;
		primaryStateCuePlayer = AudioCuePlayer.PrepareAudioCueForPlaying(sfxCueSheet, cueName, playPosition);
		// The reference taken here is later released by StopAndRelease or ReleaseIfStopped on this
		// slot.
		AudioCuePlayer.AddRef(primaryStateCuePlayer);
		AudioCuePlayer.ApplyOcclusion(primaryStateCuePlayer);
		AudioCuePlayer.Play(primaryStateCuePlayer);
	}

	public void StopStateCue(string cueName)
	{
		// Both slots are checked on their own, so if the same cue name fills both, one call stops
		// both.
		if( primaryStateCuePlayer != null && primaryStateCuePlayer.CueName == cueName )
		{
			AudioCuePlayer.StopAndRelease(ref primaryStateCuePlayer);
		}
		
		if( secondaryStateCuePlayer != null && secondaryStateCuePlayer.CueName == cueName )
		{
			AudioCuePlayer.StopAndRelease(ref secondaryStateCuePlayer);
		}
	}
}
