using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A character's voice: plays dialog lines at its position, one at a time, and can queue lines
/// to say after the current one.
/// </summary>
public class Voice : MonoBehaviour
{
	private static readonly List<Voice> enabledVoices = new List<Voice>();

	private readonly Queue<KeyValuePair<string, string>> queuedDialogs = new Queue<KeyValuePair<string, string>>();
	private AudioCuePlayer currentDialog;
	private AudioCuePlayer.PlaySpeedMatch playSpeedMatch = AudioCuePlayer.PlaySpeedMatch.MatchPause;

	/// <summary>
	/// True while a line plays or lines wait in the queue.
	/// </summary>
	public bool IsTalking
	{
		get { return IsPlayingDialog() || queuedDialogs.Count > 0; }
	}

	public static bool AnySpeaking()
	{
		for (int i = 0; i < enabledVoices.Count; ++i)
		{
			if (enabledVoices[i].IsTalking)
			{
				return true;
			}
		}
		return false;
	}

	public void SetPlaySpeedMatch(AudioCuePlayer.PlaySpeedMatch playSpeedMatch)
	{
		this.playSpeedMatch = playSpeedMatch;
	}

	public AudioCuePlayer PlayDialog(string cueSheet, string cueName)
	{
		return PlayDialog(cueSheet, cueName, false, false);
	}

	public AudioCuePlayer PlayDialog(string cueSheet, string cueName, bool important)
	{
		return PlayDialog(cueSheet, cueName, important, false);
	}

	/// <summary>
	/// An important line cuts the current one off; any other line is dropped (null) while one is
	/// playing. forceLoad loads the sheet for this line when nobody else holds it.
	/// </summary>
	public AudioCuePlayer PlayDialog(string cueSheet, string cueName, bool important, bool forceLoad)
	{
		if (IsPlayingDialog())
		{
			if (!important)
			{
				return null;
			}
			AudioCuePlayer.StopAndRelease(ref currentDialog);
		}

		if (forceLoad)
		{
			DialogManager.RequestCueSheet(cueSheet);
		}
		AudioCuePlayer cuePlayer = DialogManager.PlayDialog(cueSheet, cueName, transform.position, playSpeedMatch, DialogEngine.SubtitleDisplayOption.Standard, null);
		if (forceLoad)
		{
			DialogManager.ReleaseCueSheet(cueSheet);
		}

		if (cuePlayer != null)
		{
			AudioCuePlayer.Release(ref currentDialog);
			cuePlayer.FollowTransform = transform;
			cuePlayer.AddRef();
			currentDialog = cuePlayer;
		}
		return cuePlayer;
	}

	/// <summary>
	/// Says the line once the lines before it are done.
	/// </summary>
	public void EnqueueDialog(string cueSheet, string cueName)
	{
		queuedDialogs.Enqueue(new KeyValuePair<string, string>(cueSheet, cueName));
	}

	/// <summary>
	/// Stops the current line; clearQueue also drops the lines waiting.
	/// </summary>
	public void StopDialog(bool clearQueue)
	{
		if (clearQueue)
		{
			queuedDialogs.Clear();
		}
		AudioCuePlayer.StopAndRelease(ref currentDialog);
	}

	/// <summary>
	/// Lets the current line play on without this voice holding it.
	/// </summary>
	public void ReleaseCurrentPlayingDialog()
	{
		AudioCuePlayer.Release(ref currentDialog);
	}

	private bool IsPlayingDialog()
	{
		return currentDialog != null && currentDialog.IsPlayingOrPreparing();
	}

	private void OnEnable()
	{
		enabledVoices.Add(this);
	}

	private void OnDisable()
	{
		enabledVoices.Remove(this);
	}

	private void OnDestroy()
	{
		StopDialog(true);
	}

	private void Update()
	{
		if (currentDialog != null && !IsPlayingDialog())
		{
			AudioCuePlayer.Release(ref currentDialog);
		}
		if (currentDialog == null && queuedDialogs.Count > 0)
		{
			KeyValuePair<string, string> next = queuedDialogs.Dequeue();
			PlayDialog(next.Key, next.Value, false, false);
		}
	}
}
