/*
 * Tracks whether a radio is jammed. Jamming starts a positional audio cue named by subclasses and
 * turns on particle emission. Fixing the radio stops the cue and turns emission off, and
 * destroying the object also stops the cue.
 */
using UnityEngine;

public abstract class Radio : MonoBehaviour
{
    [SerializeField]
    ParticleSystem[] _particles;

    AudioCuePlayer _cuePlayer;

    public bool Jammed
    {
        get;
        private set;
    }

    void Awake()
    {
        _cuePlayer = null;
        Jammed = false;

        UpdateParticles();
    }

    void OnDestroy()
    {
        StopAudio();
    }

    public void Jam()
    {
        // Uses an estimated duration of 10.
        Jam(10);
    }

    public void Jam(float estimatedDuration)
    {
        Jammed = true;
        StartAudio(estimatedDuration);

        UpdateParticles();
    }

    public void Fix()
    {
        Jammed = false;
        StopAudio();

        UpdateParticles();
    }

    void StartAudio(float estimatedDuration)
    {
        // A second Jam while a cue exists keeps the old cue rather than picking one for the new
        // duration.
        if (_cuePlayer == null)
        {
            _cuePlayer = AudioCuePlayer.PlayAudioCue(GetJammedCueSheet(), GetJammedCueName(estimatedDuration), transform.position, AudioCuePlayer.PlaySpeedMatch.MatchPause);
            // The cue follows the radio only if AddRef succeeds. StopAudio later releases it
            // through the same field.
            if (AudioCuePlayer.AddRef(_cuePlayer))
            {
                // Allow this cue to follow the position of the radio
                _cuePlayer.FollowTransform = transform;
            }
        }
    }

    protected virtual string GetJammedCueSheet()
    {
        // The base returns empty names; subclasses override both methods to choose the cue.
        return string.Empty;
    }

    protected virtual string GetJammedCueName(float estimatedDuration)
    {
        return string.Empty;
    }

    void StopAudio()
    {
        AudioCuePlayer.StopAndRelease(ref _cuePlayer);
    }

    void UpdateParticles()
    {
        if (_particles != null)
        {
            for (int i = 0; i < _particles.Length; ++i)
            {
                if (_particles[i] != null)
                    _particles[i].enableEmission = Jammed;
            }
        }
    }
}
