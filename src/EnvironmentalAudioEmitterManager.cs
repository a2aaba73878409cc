using System;
using UnityEngine;

/// <summary>
/// The level's ambient sound sources. Only those within reach of the active view play: they are
/// chosen again after each camera switch, or every frame while UpdateAutomatically is set.
/// </summary>
public class EnvironmentalAudioEmitterManager : Singleton<EnvironmentalAudioEmitterManager>
{
	[Serializable]
	public class Emitter
	{
		public Transform source;
		public string cueSheet;
		public string cueName;
		public float radius = 10f;

		[NonSerialized]
		public AudioCuePlayer player;
	}

	[SerializeField]
	private Emitter[] emitters;

	[SerializeField]
	private bool updateAutomatically;

	public bool UpdateAutomatically { get { return updateAutomatically; } }

	protected override void OnDestroyCustom()
	{
		DeactivateAllEmitters();
	}

	private void Update()
	{
		if (updateAutomatically)
		{
			SelectActiveEmitters();
		}
	}

	/// <summary>
	/// Plays the emitters within their radius of the active view and stops the rest.
	/// </summary>
	public void SelectActiveEmitters()
	{
		if (emitters == null)
		{
			return;
		}
		if (BioCamManager.Instance == null || BioCamManager.Instance.ActiveIBioCam == null)
		{
			DeactivateAllEmitters();
			return;
		}
		Vector3 listener = BioCamManager.Instance.ActiveIBioCam.Position;
		for (int i = 0; i < emitters.Length; i++)
		{
			Emitter emitter = emitters[i];
			bool inReach = emitter.source != null && (emitter.source.position - listener).sqrMagnitude <= emitter.radius * emitter.radius;
			if (inReach && emitter.player == null)
			{
				emitter.player = AudioCuePlayer.PlayAudioCue(emitter.cueSheet, emitter.cueName, emitter.source.position, AudioCuePlayer.PlaySpeedMatch.AlwaysContinue);
			}
			else if (!inReach && emitter.player != null)
			{
				AudioCuePlayer.StopAndRelease(ref emitter.player);
			}
		}
	}

	public void DeactivateAllEmitters()
	{
		if (emitters == null)
		{
			return;
		}
		for (int i = 0; i < emitters.Length; i++)
		{
			AudioCuePlayer.StopAndRelease(ref emitters[i].player);
		}
	}
}
