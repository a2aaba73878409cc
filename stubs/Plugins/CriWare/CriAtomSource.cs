// Stand-in for CRI ADX2's CriAtomSource: the sound source component; it keeps its settings, and a played cue makes no sound and ends at once.
using System.Collections.Generic;
using UnityEngine;

public class CriAtomSource : MonoBehaviour
{
	public string cueSheet;
	public string cueName;
	public float volume = 1f;
	public float pitch;
	public int startTime;
	public bool playOnStart;
	public bool use3dPositioning = true;
	public int voicePriority;

	private readonly CriAtomEx3dSource m_Source = new CriAtomEx3dSource();
	private readonly Dictionary<string, float> m_AisacsByName = new Dictionary<string, float>();
	private readonly Dictionary<uint, float> m_AisacsById = new Dictionary<uint, float>();
	private Status m_Status = Status.Stop;
	private bool m_Paused;

	public enum Status
	{
		Stop,
		Prep,
		Playing,
		PlayEnd,
		Error
	}

	public Status status
	{
		get { return m_Status; }
	}

	public CriAtomEx3dSource source
	{
		get { return m_Source; }
	}

	// Milliseconds played of the current cue: a cue ends as soon as it starts.
	public long time
	{
		get { return 0; }
	}

	// Milliseconds of the current cue: no audio data is loaded.
	public long length
	{
		get { return 0; }
	}

	private void Start()
	{
		if (playOnStart)
		{
			Play();
		}
	}

	public CriAtomExPlayback Play()
	{
		m_Status = Status.PlayEnd;
		return new CriAtomExPlayback(CriAtomExPlayback.Status.Removed);
	}

	public CriAtomExPlayback Play(string cueName)
	{
		this.cueName = cueName;
		return Play();
	}

	public void Stop()
	{
		m_Status = Status.Stop;
	}

	public void StopImmediate()
	{
		m_Status = Status.Stop;
	}

	public void Pause(bool sw)
	{
		m_Paused = sw;
	}

	public bool IsPaused()
	{
		return m_Paused;
	}

	public void SetAisac(string controlName, float value)
	{
		m_AisacsByName[controlName] = value;
	}

	public void SetAisac(uint controlId, float value)
	{
		m_AisacsById[controlId] = value;
	}

	public void AttachToAnalyzer(CriAtomExPlayerOutputAnalyzer analyzer)
	{
	}

	public void DetachFromAnalyzer(CriAtomExPlayerOutputAnalyzer analyzer)
	{
	}
}
