/*
 * Plays one music or soundscape cue on a CriAtomSource that OnEnable adds to the object, and fades
 * it in or out when AudioStreamController tells it to. Start loads the cue sheet and registers
 * with the controller. The controller attaches a StreamPriorityInfo, which AddRequest and
 * RemoveRequest forward to. OnDestroy undoes both steps only if Start ran. FadeIn and FadeOut set
 * a rate that Update adds into _fadeVolume each frame, starting the source while it is audible and
 * stopping it once silent. With trackTimeWhenSilent, ResumeData times the silence so a restart
 * resumes where the cue would have reached.
 */
using System.Diagnostics;
using UnityEngine;

/// <summary>
/// Class representing a music or a soundscape. It contains a data part for the resuming the audio and a run part for controlling the cue
/// </summary>
public class AudioStream : MonoBehaviour
{
	/// <summary>
	/// FadeIn and FadeOut apply durations at or below this at once instead of over frames.
	/// </summary>
	private const float minTimeToFade = 0.1f;

	[SerializeField]
    private string _streamAudioSheet;
    [SerializeField]
    private string _streamAudioCue;
    [SerializeField]
    private StreamType _streamType;
    [SerializeField]
    private float _volume = 1.0f;
    [SerializeField]
    private bool trackTimeWhenSilent;
	[SerializeField]
	private ProgressionRestrictions _restrictions;

	/// <summary>
	/// Assigned by AudioStreamController.RegisterStream. It stays null for a stream that never
	/// registered, and then AddRequest and RemoveRequest do nothing.
	/// </summary>
	public AudioStreamController.StreamPriorityInfo PriorityInfo { get; set; }

    public bool IsMusic
    {
        get { return _streamType == StreamType.Music; }
    }

    public bool IsEnvironmental
    {
        get { return _streamType == StreamType.Environmental; }
    }

    public string EventName
    {
        get { return _streamAudioCue; }
    }

	/// <summary>
	/// True when there are no restrictions. While it is false, StreamPriorityInfo leaves this
	/// stream out of replanning.
	/// </summary>
	public bool ProgressionSatisfied
	{
		get
		{
			return _restrictions == null || _restrictions.IsSatisfied();
		}
	}

	/// <summary>
	/// Lower numbers win. StreamPriorityInfo sorts requests ascending and replanning picks the
	/// smallest value, so Highest is 0 and Lowest is 255.
	/// </summary>
	public enum PriorityType
    {
        Lowest  = 255,
        Low     = 191,
        Medium  = 127,
        High    = 63,
        Highest = 0
    }

    public void AddRequest(int priority)
    {
        if (PriorityInfo != null)
            PriorityInfo.AddRequest(priority);
    }

    public void RemoveRequest(int priority)
    {
        if (PriorityInfo != null)
            PriorityInfo.RemoveRequest(priority);
    }

    #region UNITY CALLBACKS

    private void Awake()
    {
        _fading         = false;
        _fadeRate       = 0f;
        _fadeVolume     = 0f;

		if (_restrictions == null)
		{
			_restrictions = GetComponent<ProgressionRestrictions>();
		}
    }

    private void OnEnable()
    {
        // The source is created once, with volume 0 and no auto-play, so nothing is heard until a
        // fade raises _fadeVolume.
        if (criAtomSource == null)
        {
            criAtomSource                   = this.gameObject.AddComponent<CriAtomSource>();
            criAtomSource.playOnStart       = false;
            criAtomSource.volume            = 0f;
            criAtomSource.cueName           = _streamAudioCue;
            criAtomSource.cueSheet          = _streamAudioSheet;
            criAtomSource.voicePriority     = 255;
        }
    }

	private void Start()
	{
		// Paired with ReleaseCueSheet in OnDestroy, which runs only when _hasRunStart is set.
		CueSheetManager.RequestCueSheet(_streamAudioSheet);

		if (AudioStreamController.Instance != null)
		{
			AudioStreamController.Instance.RegisterStream(this);
		}

		if (IsMusic)
		{
			// Shared AISAC updates are sent only when a value changes, so a music stream that
			// starts late gets the current threat value here.
			criAtomSource.SetAisac(0, AudioStreamController.ThreatLevelAisacValue);
		}


		if (trackTimeWhenSilent)
		{
			resumeData = new ResumeData(PellelorCriExtension.GetCueLength(_streamAudioSheet, _streamAudioCue));
		}

		// Tells OnDestroy that registration and the cue sheet request happened, so a stream
		// destroyed before Start does not release what it never requested.
		_hasRunStart = true;
	}

	private void OnDestroy()
    {
        if (criAtomSource != null)
        {
            criAtomSource.Stop();
        }

		if (_hasRunStart)
		{
			if (AudioStreamController.Instance != null)
			{
				AudioStreamController.Instance.UnregisterStream(this);
			}

			CueSheetManager.ReleaseCueSheet(_streamAudioSheet);
		}

		if (PriorityInfo != null)
			PriorityInfo = null;
    }

    private void Update()
    {
        if (_fading)
        {
            // Volume moves at _fadeRate per second of real time. For example, FadeIn(2) gives a
            // rate of 0.5, so volume goes from 0 to 1 in 2 seconds.
            _fadeVolume += _fadeRate * TimeManager.RealtimeDeltaTime;

            if (_fadeVolume < Mathf.Epsilon)
            {
                // Only a fade-out ends here; a fade-in that has barely begun just keeps climbing.
                if (_fadeRate < 0f)
                {
                    _fading = false;
                    _fadeVolume = 0f;
                    _fadeRate = 0f;

                    StopSource();
                }
            }
            else
            {
                if (_fadeVolume > 1f - Mathf.Epsilon)
                {
                    if (_fadeRate > 0f)
                    {
                        _fading = false;
                        _fadeRate = 0f;
                        _fadeVolume = 1f;
                    }
                }

                // While a fade keeps the volume above zero, a source that stopped or reached its
                // end is played again.
                if (criAtomSource.status == CriAtomSource.Status.Stop || criAtomSource.status == CriAtomSource.Status.PlayEnd)
                {
                    StartSource();
                }
            }

            UpdateVolume();
        }
    }

    #endregion

    #region INTERFACE
    
    /// <summary>
    /// Times at or below minTimeToFade jump straight to full volume. Longer times fade from the
    /// current _fadeVolume at 1/time per second. The source is started only if it is not already
    /// playing, so a fade-in that interrupts a fade-out keeps the current position.
    /// </summary>
    public void FadeIn(float time)
    {
        if (time > minTimeToFade)
        {
            _fading = true;
            _fadeRate = 1f / time;
        }
        else
        {
            _fadeVolume = 1f;
            _fading = false;
            _fadeRate = 0f;
            UpdateVolume();
        }

        if (criAtomSource.status != CriAtomSource.Status.Playing)
        {
            StartSource();
        }
    }

    /// <summary>
    /// A quick fade silences and stops the source at once. Otherwise Update stops it when the
    /// volume falls below epsilon.
    /// </summary>
    public void FadeOut(float time)
    {
        if (time > minTimeToFade)
        {
            _fading = true;
            _fadeRate = -1f / time;
        }
        else
        {
            _fading = false;
            _fadeVolume = 0f;
            _fadeRate = 0f;
            UpdateVolume();
            StopSource();
        }
    }

    #endregion

    #region RUNTIME

    /// <summary>
    /// Times the silence so the cue can resume where it would have reached, wrapped by
    /// loopInterval.
    /// </summary>
    private class ResumeData
    {
        private Stopwatch stopWatch;

        private long loopInterval;

        private long startTime;
        private long endTime;

        public ResumeData(long cueLength)
        {
            this.stopWatch = new Stopwatch();
            this.loopInterval = cueLength;
            endTime = 0;
        }

        /// <summary>
        /// Called on stop with the source's current time; the stopwatch then measures the silence
        /// that follows.
        /// </summary>
        public void StartStopWatch(long cueTime)
        {
            this.stopWatch.Reset();
            this.stopWatch.Start();
            this.startTime = cueTime;
        }

        /// <summary>
        /// Adds the silent time to the stop position and wraps it into the loop. For example,
        /// stopped at 30000 with 5000 elapsed and loopInterval 32000 gives 35000 % 32000 = 3000. If
        /// the stopwatch is not running, the last result is returned again, which is 0 before any
        /// stop.
        /// </summary>
        public long EndStopWatch()
        {
            if (this.stopWatch.IsRunning)
            {
                this.stopWatch.Stop();

                long unboundedTrackTime = this.startTime + this.stopWatch.ElapsedMilliseconds;
                if (unboundedTrackTime < 0)
                {
                    unboundedTrackTime += long.MaxValue;
                }

                // A loop length of -1 or below turns wrapping off and keeps the unbounded time.
                if (this.IntervalIsValid())
                {
                    this.endTime = unboundedTrackTime > this.loopInterval ? unboundedTrackTime % this.loopInterval : unboundedTrackTime;
                }
                else
                {
                    this.endTime = unboundedTrackTime;
                }
            }

            return this.endTime;
        }

        private bool IntervalIsValid()
        {
            return this.loopInterval > -1;
        }
    }

    #endregion

    #region PROPERTIES

    private enum StreamType
    {
        Environmental   = 0,
        Music           = 1
    }

    private bool _hasRunStart;
    private bool _fading;
    private float _fadeRate;
    private float _fadeVolume;
    private CriAtomSource criAtomSource;
    private AudioStream.ResumeData resumeData;
    #endregion

    #region SHARED AISACS

    /// <summary>
    /// The controller subscribes this to its shared AISAC event for music streams only.
    /// </summary>
    public void OnUpdateSharedAisac(uint aisacId, float newValue)
    {
        criAtomSource.SetAisac(aisacId, newValue);
    }

    private void StartSource()
    {
        if (this.trackTimeWhenSilent)
        {
            // A source that is already playing keeps its position; only a restart from silence
            // uses the resumed time.
            if(criAtomSource.status != CriAtomSource.Status.Playing)
            {
                this.criAtomSource.startTime = (int)this.resumeData.EndStopWatch();
            }           
        }
        this.criAtomSource.Play();
    }

    private void StopSource()
    {
        if (this.trackTimeWhenSilent)
        {
            // The position is read before Stop, so the stopwatch starts from where playback was.
            this.resumeData.StartStopWatch(this.criAtomSource.time);
        }
        this.criAtomSource.Stop();
    }

    #endregion

    #region VOLUMES

    private void UpdateVolume()
    {
        // The fade factor scales the serialized _volume, so a full fade plays at _volume, not at
        // 1.
        criAtomSource.volume = _fadeVolume * _volume;
    }

    #endregion
}
