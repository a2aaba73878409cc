/*
 * Keeps a cue in step with the object's Animation clip. While the clip plays, the cue is restarted
 * whenever the value derived from the clip speed changes. The start offset depends on whether the
 * clip runs forwards or backwards. When the animation stops, the cue is stopped and the tracking
 * resets.
 */
using UnityEngine;

public sealed class ValveAudio : MonoBehaviour
{
#pragma warning disable 649 // value will be injected from inspector
	[SerializeField] string cueSheet = default;
	[SerializeField] string cueName = default;
	[SerializeField] UnityEngine.Transform soundSourcePosition = default;
	Animation anim;
	CueSheetRequester sheetLoader;
#pragma warning restore 649
 
	AudioCuePlayer cuePlayer;
	float? lastDirection = null;

	void Awake()
	{
		sheetLoader = new AudioCueSheetRequester(cueSheet, false);
	}

	void Start()
	{
		anim = GetComponent<Animation>();
		
		if(soundSourcePosition == null)
		{
			soundSourcePosition = transform;
		}

		sheetLoader.Request();
	}

	void OnDestroy()
	{
		AudioCuePlayer.StopAndRelease(ref cuePlayer);
		sheetLoader.Dispose();
	}

	void Update()
	{
		AnimationState animState = anim[anim.clip.name];

		if(anim.isPlaying)
		{
			// Sin of the speed changes for most speed changes, so the cue restarts on a new speed
			// as well as on a reversal.
			float direction = Mathf.Sin(animState.speed);

			if( lastDirection == null || lastDirection != direction )
			{
				int startTime;
				if( animState.speed >= 0 )
				{
					startTime = 0;
				}
				else
				{
					// Backwards playback starts the cue at the clip time still left, in
					// milliseconds; for example, a 2 s clip at time 0.5 gives 1500.
					startTime = (int)( 1000f * ( anim.clip.length - animState.time ) );
				}

				AudioCuePlayer.StopAndRelease(ref cuePlayer);
				cuePlayer = AudioCuePlayer.PrepareAudioCueForPlaying( cueSheet, cueName, soundSourcePosition.position, AudioCuePlayer.PlaySpeedMatch.MatchSpeed );

				// The start offset is set and the cue played only if the reference was taken.
				if(AudioCuePlayer.AddRef(cuePlayer))
				{
					cuePlayer.GetComponent<CriAtomSource>().startTime = startTime;
					cuePlayer.Play();
				}
			}

			lastDirection = direction;
		}
		else
		{
			AudioCuePlayer.StopAndRelease(ref cuePlayer);

			lastDirection = null;
		}
	}
}
