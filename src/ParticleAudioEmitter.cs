using UnityEngine;

/// <summary>
/// A simple class to play audio on a particle system. Will handle 
/// looping audio as well, when looping is set to true.
/// </summary>

public class ParticleAudioEmitter : MonoBehaviour 
{
    #region Variables

	[SerializeField] private ParticleSystem _particleSystem = null;
	[SerializeField] private string _cueSheet = null;
	[SerializeField] private string _cueName = null;
	[SerializeField] private bool _isLoopingCue = false;

	[SerializeField] private bool _overrideDistanceParameters = false;
	[SerializeField] private float _minDistance = 1.0f;
	[SerializeField] private float _maxDistance = 12.0f;

	private AudioCuePlayer _cuePlayer = null;
	private CueSheetRequester _sheetRequester = null;
	private PlayState _previousPlayState = PlayState.NotPlaying;
	private float _previousTime = 0.0f;

    private enum PlayState
    {
        NotPlaying,
        Playing,
        Delay,
    }

    #endregion

    #region Unity Methods

    private void Awake()
    {
        // The sheet is requested in Start and released in OnDestroy.
        _sheetRequester = new AudioCueSheetRequester(_cueSheet, false);
    }

    private void Start()
    {
        _sheetRequester.Request();
    }

    private void OnDestroy()
    {
        _sheetRequester.Release();
        StopAudio();
    }

    private void LateUpdate()
    {
        // Delay counts as not playing, so audio waits until the particle time passes zero.
        PlayState currentState = GetStateFromParticleSystem(_particleSystem);

        if (currentState == PlayState.Playing)
        {
            if (_previousPlayState != PlayState.Playing)
            {
                StartAudio();
            }
            else if (!_particleSystem.loop && _particleSystem.time < _previousTime)
            {
                // If particle system is not looping and current time is less than previous time, we should still start audio
                // so it won't stop at the wrong time.
                StartAudio();
            }
        }
        else
        {
            if (_previousPlayState == PlayState.Playing)
            {
                // Audio stops only on the frame that leaves Playing, so a later change from Delay
                // to NotPlaying does nothing.
                StopAudio();
            }
        }

        // To detect if particle system restarts in the middle of emitting
        _previousTime = _particleSystem != null ? _particleSystem.time : 0.0f;
        _previousPlayState = currentState;
    }

    #endregion

	private static PlayState GetStateFromParticleSystem(ParticleSystem particle)
	{
		if (particle != null && particle.isPlaying)
		{
			// If time is 0.0f, the particle hasn't reached the start time of a delay value is set.
			if (particle.time > 0.0f)
			{
				return PlayState.Playing;
			}
			else
			{
				return PlayState.Delay;
			}
		}
		return PlayState.NotPlaying;
	}

    #region Private Methods

    private void StartAudio()
	{
        // Any earlier player is cleared first, so a restart never leaves two loops running.
        StopAudio();
		AudioCuePlayer cuePlayer = AudioCuePlayer.PrepareAudioCueForPlaying(_cueSheet, _cueName, transform.position);
		if (cuePlayer != null)
		{
            if (_isLoopingCue)
            {
                // Only looping cues are kept and ref-counted. One-shots play out on their own and
                // leave _cuePlayer null.
                _cuePlayer = cuePlayer;
                _cuePlayer.AddRef();
            }

            if(_overrideDistanceParameters)
            { 
                // Needs a CriAtomSource on the prepared player. The distances are applied before
                // Play.
                CriAtomEx3dSource source = cuePlayer.GetComponent<CriAtomSource>().source;
				source.SetMinMaxDistance(_minDistance, _maxDistance);
            }

            cuePlayer.Play();
        }
    }

    private void StopAudio()
    {
		if (_isLoopingCue)
        {
            // Looping players are stopped and released. One-shots are only released, so they
            // finish their sound.
            AudioCuePlayer.StopAndRelease(ref _cuePlayer);
        }
        else
        {
            AudioCuePlayer.Release(ref _cuePlayer);
        }
    }

    #endregion
}
