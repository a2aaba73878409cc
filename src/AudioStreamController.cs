/*
 * Chooses which registered stream plays on each of two channels, music and background, and drives
 * shared AISAC values for the music streams. AudioStream components register into _musicStreams or
 * _bgStreams, and each list starts with a null-stream entry named Silence. Priority requests
 * arrive from camera switches, triggers and RequestStream. ReplanOnChannel picks the entry whose
 * smallest request value is lowest and hands it to a ChannelController, which crossfades. Each
 * frame, Update derives a threat state from the player and guards and eases the threat, camera
 * distance and lowpass AISAC values toward their targets, raising OnUpdateSharedAisac on each
 * change. The AISAC values and the instance are static, and Awake resets them.
 */
using UnityEngine;
using System.Collections.Generic;

public class AudioStreamController : MonoBehaviour
{
    /// <summary>
    /// Maps the five threat states to AISAC values and per-transition durations. GenerateTables
    /// must run before any other member is used, as Awake ensures.
    /// </summary>
    private static class ThreatAisac
    {
        public const int Passive    = 0;
        public const int Suspicious = 1;
        public const int Danger     = 2;
        public const int Escort     = 3;
        public const int Combat     = 4;
        
        private const float PassiveValue    = 0.45f;
        private const float SuspiciousValue = 0.5f;
        private const float DangerValue     = 0.55f;
        private const float EscortValue     = 0.65f;
        private const float CombatValue     = 0.7f;

        private static float[,] threatAisacTransitionTimes;
        private static float[]  threatAisacValues;

        /// <summary>
        /// Returns the AISAC units per second that cover the gap between the two states' values in
        /// the table's time. For example, Passive to Danger is (0.55 - 0.45) / 2.0 = 0.05 per
        /// second.
        /// </summary>
        public static float CalculateRate(int previousState, int targetState)
        {
            float transitionTime = threatAisacTransitionTimes[previousState, targetState];
            float targetValue    = threatAisacValues[targetState];
            float sourceValue    = threatAisacValues[previousState];
            float transitionAmount = targetValue - sourceValue;

            return Mathf.Abs(transitionAmount / transitionTime);
        }

        public static float GetValue(int stateIndex)
        {
            return threatAisacValues[stateIndex];
        }

        /// <summary>
        /// Tables are built only while null, so later Awake calls reuse them. Rows are the previous
        /// state and columns the target state.
        /// </summary>
        public static void GenerateTables()
        {
            if (threatAisacTransitionTimes == null)
            {
                threatAisacTransitionTimes = new float[5, 5];

                threatAisacTransitionTimes[Passive, Passive]        = 1.0f;
                threatAisacTransitionTimes[Passive, Suspicious]     = 1.0f;
                threatAisacTransitionTimes[Passive, Danger]         = 2.0f;
                threatAisacTransitionTimes[Passive, Escort]         = 0.5f;
                threatAisacTransitionTimes[Passive, Combat]         = 2.0f;

                threatAisacTransitionTimes[Suspicious, Passive]     = 3.0f;
                threatAisacTransitionTimes[Suspicious, Suspicious]  = 1.0f;
                threatAisacTransitionTimes[Suspicious, Danger]      = 1.0f;
                threatAisacTransitionTimes[Suspicious, Escort]      = 0.5f;
                threatAisacTransitionTimes[Suspicious, Combat]      = 2.0f;

                threatAisacTransitionTimes[Danger, Passive]         = 6.0f;
                threatAisacTransitionTimes[Danger, Suspicious]      = 3.0f;
                threatAisacTransitionTimes[Danger, Danger]          = 1.0f;
                threatAisacTransitionTimes[Danger, Escort]          = 1.0f;
                threatAisacTransitionTimes[Danger, Combat]          = 2.0f;

                threatAisacTransitionTimes[Escort, Passive]         = 6.0f;
                threatAisacTransitionTimes[Escort, Suspicious]      = 4.0f;
                threatAisacTransitionTimes[Escort, Danger]          = 1.0f;
                threatAisacTransitionTimes[Escort, Escort]          = 0.5f;
                threatAisacTransitionTimes[Escort, Combat]          = 2.0f;

                threatAisacTransitionTimes[Combat, Passive]         = 0.5f;
                threatAisacTransitionTimes[Combat, Suspicious]      = 0.5f;
                threatAisacTransitionTimes[Combat, Danger]          = 0.5f;
                threatAisacTransitionTimes[Combat, Escort]          = 0.5f;
                threatAisacTransitionTimes[Combat, Combat]          = 2.0f;
            }

            if (threatAisacValues == null)
            {
                threatAisacValues = new float[5];

                threatAisacValues[Passive]      = PassiveValue;
                threatAisacValues[Suspicious]   = SuspiciousValue;
                threatAisacValues[Danger]       = DangerValue;
                threatAisacValues[Escort]       = EscortValue;
                threatAisacValues[Combat]       = CombatValue;
            }
        }
    }

    /// <summary>
    /// Holds the priority requests for one stream; a null stream stands for Silence. Requests are
    /// kept as a sorted list that may hold duplicates, so two requests at the same value need two
    /// removals.
    /// </summary>
    public class StreamPriorityInfo
    {
        private AudioStream stream;
        private List<int>   priorities;
        private string      eventName;

        public StreamPriorityInfo(AudioStream stream)
        {
            this.stream         = stream;
            this.eventName      = stream != null ? stream.EventName : AudioStreamController.Silence;
            this.priorities     = new List<int>();
        }

        public AudioStream Stream
        {
            get { return stream; }
        }

        public string EventName
        {
            get { return eventName; }
        }

        /// <summary>
        /// Sorting keeps the smallest value, the strongest request, at index 0.
        /// </summary>
        public void AddRequest(int priority)
        {
            this.priorities.Add(priority);
            this.priorities.Sort();
        }

        public void RemoveRequest(int priority)
        {
            // List.Remove drops only the first equal entry, so each AddRequest needs its own
            // RemoveRequest. Removing a value that was never added does nothing.
            this.priorities.Remove(priority);
        }

		/// <summary>
		/// Returns true with the smallest request value when there is one and the stream's
		/// progression is satisfied. Otherwise it returns false with int.MaxValue, which leaves the
		/// entry out of replanning. The Silence entry has no stream, so it skips the progression
		/// check.
		/// </summary>
		public bool TryGetLowestPriorityValue(out int priority)
		{
			if (this.priorities.Count > 0)
			{
				if (this.stream == null || this.stream.ProgressionSatisfied)
				{
					priority = this.priorities[0];
					return true;
				}
				else
				{
					priority = int.MaxValue;
					return false;
				}
			}
			else
			{
				priority = int.MaxValue;
				return false;
			}
		}
    }

    /// <summary>
    /// Event name of the null-stream entry at the head of both lists; requesting it lets silence
    /// outrank streams.
    /// </summary>
    public const string Silence = "Silence";

    /// <summary>
    /// Only music streams subscribe, in RegisterStream, so background streams never receive shared
    /// AISAC updates.
    /// </summary>
    private delegate void UpdateSharedAisacEventHandler(uint aisacId, float newValue);
    private event UpdateSharedAisacEventHandler OnUpdateSharedAisac;

    public const uint ThreatLevelAisacId    = 0;
    public const uint CameraDistanceAisacId = 1;
    public const uint LowpassAisacId        = 2;

    [SerializeField]
    private float _musicCrossfadeTime = 2.0f;
    private float _backgroundCrossfadeTime = 0.5f;

    private ChannelController _musicController;
    private ChannelController _backgroundController;

    private static AudioStreamController _instance;

    private List<StreamPriorityInfo> _musicStreams;
    private List<StreamPriorityInfo> _bgStreams;

    [SerializeField]
    private AudioStream _defaultMusic;
    [SerializeField]
    private AudioStream _defaultBackGround;

	[SerializeField]
	private ProgressionRestrictions _lowpassRestrictions;

    [SerializeField]
    private float maxDistance = 16.0f;

	[SerializeField]
	private Transform _musicDistanceCalculationPoint;

    /// <summary>
    /// Current threat AISAC value, moved toward the current state's value at _threatAisacRate per
    /// second.
    /// </summary>
    private static float _threatAisacValue;
    /// <summary>
    /// Recomputed only when the state changes. A change mid-transition therefore gets a rate from
    /// the table values, not from the current value.
    /// </summary>
    private static float _threatAisacRate;
    private static int   _currentThreatState;
    private static int   _previousThreatState;

    private static float _cameraDistanceAisacValue;
    /// <summary>
    /// Set by OnCameraSwitch. Update uses an infinite rate for it, so the distance value jumps to
    /// the target.
    /// </summary>
    private static float _cameraDistanceAisacTarget;

    private static float _lowpassAisacValue;
    /// <summary>
    /// Set true in Awake and recomputed on each ReplanMusic from _lowpassRestrictions. While it is
    /// false, the lowpass target is 0.
    /// </summary>
    private static bool  _enableLowpass;

    public static AudioStreamController Instance
    {
        get { return _instance; }
    }

    public static float ThreatLevelAisacValue
    {
        get { return _threatAisacValue; }
    }

    public static float DistanceAisacValue
    {
        get { return _cameraDistanceAisacValue; }
    }

    public static float LowpassAisacValue
    {
        get { return _lowpassAisacValue; }
    }

    public List<StreamPriorityInfo> Debug_MusicStreams
    {
        get { return _musicStreams; }
    }

    public List<StreamPriorityInfo> Debug_BackgroundStreams
    {
        get { return _bgStreams; }
    }

    public AudioStream ActiveMusic
    {
        get { return _musicController.ActiveStream; }
    }

    public AudioStream ActiveBackground
    {
        get { return _backgroundController.ActiveStream; }
    }

    #region INITIALIZATION

    void Awake()
    {
        ThreatAisac.GenerateTables();

        _threatAisacValue               = ThreatAisac.GetValue(ThreatAisac.Passive);
        _threatAisacRate                = 0f;
        _currentThreatState             = ThreatAisac.Passive;
        _previousThreatState            = ThreatAisac.Passive;

        _lowpassAisacValue              = 0f;

        _cameraDistanceAisacTarget      = 0f;
        _cameraDistanceAisacValue       = 0f;

        _enableLowpass                  = true;

        // Only the first controller becomes Instance; OnDestroy clears it only if it is still this
        // one.
        if (_instance == null)
        {
            _instance = this;
        }

        _musicController = new ChannelController();
        _backgroundController = new ChannelController();

        _musicStreams = new List<StreamPriorityInfo>();
        _bgStreams = new List<StreamPriorityInfo>();

        // The Silence entry goes first. On equal values, the strict comparison in ReplanOnChannel
        // keeps it over every stream listed after it.
        _musicStreams.Add(new StreamPriorityInfo(null));
        _bgStreams.Add(new StreamPriorityInfo(null));

        // Registering the defaults here, before their own Start runs, gives them a PriorityInfo so
        // the AddRequest calls in this Start take effect. Their later RegisterStream calls find
        // them already listed and do nothing.
        if (_defaultMusic != null && _defaultMusic.IsMusic)
        {
            RegisterStream(_defaultMusic);
        }

        if (_defaultBackGround != null && _defaultBackGround.IsEnvironmental)
        {
            RegisterStream(_defaultBackGround);
        }
    }

    void Start()
    {
        if (_defaultMusic != null)
        {
            // The default gets the weakest value, 255, so any other request outranks it at the
            // next replan.
            _defaultMusic.AddRequest((int)AudioStream.PriorityType.Lowest);
            _musicController.PlayStream(_defaultMusic, _musicCrossfadeTime);
        }

        if (_defaultBackGround != null)
        {
            _defaultBackGround.AddRequest((int)AudioStream.PriorityType.Lowest);
            _backgroundController.PlayStream(_defaultBackGround, _backgroundCrossfadeTime);
        }

        // Paired with the unregister in OnDestroy.
        BioCamManager.RegisterForCameraSwitch(OnCameraSwitch);
    }

    void Update()
    {
        UpdateAisacValues();
    }

    #endregion

    #region AISAC

    /// <summary>
    /// Conditions are checked from most to least severe, and the first match wins. For example, a
    /// player losing a capture struggle gives Combat even while being escorted. Without a player,
    /// the state is Passive.
    /// </summary>
    private int DetermineDesiredThreatAisac()
    {
        int threatAisac;

        Actor player = Actor.GetPlayer();

        if (player != null)
        {
            if (player.IsLosingCaptureStruggle())
            {
                threatAisac = ThreatAisac.Combat;
            }
            else if (player.IsInEscortProcess())
            {
                threatAisac = ThreatAisac.Escort;
            }
            else if (player.GetIsBeingPursued() || player.GetAttackingStatus() != AttackingStatus.NOT_ATTACKING || player.IsInCaptureStruggle())
            {
                threatAisac = ThreatAisac.Danger;
            }
            else if(GlobalThreatLevelManager.Instance != null && GlobalThreatLevelManager.Instance.CurrentThreatLevel > GlobalThreatLevel.ELEVATED)
            {
                threatAisac = ThreatAisac.Danger;
            }
            else if (GlobalThreatLevelManager.Instance != null &&  GlobalThreatLevelManager.Instance.CurrentThreatLevel > GlobalThreatLevel.GUARDED)
            {
                threatAisac = ThreatAisac.Suspicious;
            }
            else if (AnyGuardOnSuspiciousSearchOrAwareOfHope())
            {
                threatAisac = ThreatAisac.Suspicious;
            }
            else
            {
                threatAisac = ThreatAisac.Passive;
            }
        }
        else
        {
            threatAisac = ThreatAisac.Passive;
        }

        return threatAisac;
    }

    /// <summary>
    /// Reads the state every frame. A change picks a new rate, and the threat value then moves
    /// toward the state's value at that rate.
    /// </summary>
    private void UpdateAisacValues()
    {
        _previousThreatState    = _currentThreatState;
        _currentThreatState     = DetermineDesiredThreatAisac();

        if (_currentThreatState != _previousThreatState)
        {
            _threatAisacRate = ThreatAisac.CalculateRate(_previousThreatState, _currentThreatState);
        }

        float targetThreatAisac = ThreatAisac.GetValue(_currentThreatState);

        UpdateAisacValue(targetThreatAisac, _threatAisacRate, ref _threatAisacValue, ThreatLevelAisacId);
        // With an infinite rate, any positive frame time lands the value on its target in one
        // step.
        UpdateAisacValue(_cameraDistanceAisacTarget, float.PositiveInfinity, ref _cameraDistanceAisacValue, CameraDistanceAisacId);

        // Lowpass follows the camera distance target while enabled and falls back to 0 otherwise.
        float lowpassTarget = _enableLowpass ? _cameraDistanceAisacTarget : 0;
        UpdateAisacValue(lowpassTarget, float.PositiveInfinity, ref _lowpassAisacValue, LowpassAisacId);
    }

    /// <summary>
    /// Steps currentAisacValue toward targetValue by rate times real frame time, clamped so it
    /// never passes the target, then raises OnUpdateSharedAisac with the new value. Nothing is
    /// raised when the value already equals the target. For example, 0.45 moving toward 0.55 at
    /// 0.05 per second over a 0.1 s frame becomes 0.455.
    /// </summary>
    private void UpdateAisacValue(float targetValue, float rate, ref float currentAisacValue, uint aisacId)
    {
        if (currentAisacValue < targetValue)
        {
            float increasedValue = currentAisacValue + TimeManager.RealtimeDeltaTime * rate;
            currentAisacValue = Mathf.Clamp(increasedValue, currentAisacValue, targetValue);

            if (OnUpdateSharedAisac != null)
            {
                OnUpdateSharedAisac(aisacId, currentAisacValue);
            }
        }
        else if (currentAisacValue > targetValue)
        {
            float decreasedValue = currentAisacValue - TimeManager.RealtimeDeltaTime * rate;
            currentAisacValue = Mathf.Clamp(decreasedValue, targetValue, currentAisacValue);

            if (OnUpdateSharedAisac != null)
            {
                OnUpdateSharedAisac(aisacId, currentAisacValue);
            }
        }
    }

    #endregion
    
    #region RUNTIME

    void OnDestroy()
    {
        if (_instance == this)
        {
            _instance = null;
        }

        BioCamManager.UnregisterFromCameraSwitch(OnCameraSwitch);
    }

    private static bool StreamRegistered(AudioStream stream, List<StreamPriorityInfo> streamInfos)
    {
        bool registered = false;

        for (int i = 0; i < streamInfos.Count; i++)
        {
            if (object.Equals(streamInfos[i].Stream, stream))
            {
                registered = true;
                break;
            }
        }

        return registered;
    }

    /// <summary>
    /// Removes only the first entry whose stream is the same object; RegisterStream keeps each
    /// stream listed once.
    /// </summary>
    private static bool RemoveStream(AudioStream stream, List<StreamPriorityInfo> streamInfos)
    {
        bool removed = false;

        for (int i = 0; i < streamInfos.Count; i++)
        {
            if (object.Equals(streamInfos[i].Stream, stream))
            {
                streamInfos.RemoveAt(i);
                removed = true;
                break;
            }
        }

        return removed;
    }

    /// <summary>
    /// Adds a stream to the list for its type at most once. Each registration creates a fresh
    /// StreamPriorityInfo, so requests held before an unregister are not carried over.
    /// </summary>
    public void RegisterStream(AudioStream stream)
    {
        if (stream != null)
        {
            if (stream.IsMusic)
            {
                if (!StreamRegistered(stream, _musicStreams))
                {
                    this.OnUpdateSharedAisac    += stream.OnUpdateSharedAisac;
                    var priorityInfo            = new StreamPriorityInfo(stream);
                    stream.PriorityInfo         = priorityInfo;
                    _musicStreams.Add(priorityInfo);
                }
            }
            else if (stream.IsEnvironmental)
            {
                if (!StreamRegistered(stream, _bgStreams))
                {
                    var priorityInfo    = new StreamPriorityInfo(stream);
                    stream.PriorityInfo = priorityInfo;
                    _bgStreams.Add(priorityInfo);
                }
            }
        }
    }

    /// <summary>
    /// Any stream that is not music is removed from the background list. A music stream is
    /// unsubscribed only if it was found in the list.
    /// </summary>
    public void UnregisterStream(AudioStream stream)
    {
        if (stream != null)
        {
            if (stream.IsMusic)
            {
                if (RemoveStream(stream, _musicStreams))
                {
                    this.OnUpdateSharedAisac -= stream.OnUpdateSharedAisac;
                }
            }
            else
            {
                RemoveStream(stream, _bgStreams);
            }
        }
    }

    /// <summary>
    /// Also refreshes _enableLowpass; with no _lowpassRestrictions, lowpass turns off.
    /// </summary>
    public void ReplanMusic()
    {
        ReplanOnChannel(_musicController, _musicStreams, _musicCrossfadeTime);

		_enableLowpass = _lowpassRestrictions != null && _lowpassRestrictions.IsSatisfied();
    }

    public void ReplanBackground()
    {
        ReplanOnChannel(_backgroundController, _bgStreams, _backgroundCrossfadeTime);
    }

    /// <summary>
    /// Picks the entry with the smallest satisfied request value, taking the first one on ties. A
    /// stream winner is played only if it differs from the active stream. A Silence win, or no
    /// valid entry, fades the channel out. For example, with default music at 255 and a trigger's
    /// Silence request at 127, Silence wins and the music fades out.
    /// </summary>
    private void ReplanOnChannel(ChannelController controller, List<StreamPriorityInfo> available, float crossfadeTime)
    {
        int highestPriority     = int.MaxValue;
        AudioStream streamToPlay = null;

        for (int i = 0; i < available.Count; i++)
        {
            var info = available[i];

            int lowestPriorityValue;
            if (info.TryGetLowestPriorityValue(out lowestPriorityValue) && lowestPriorityValue < highestPriority)
            {
                highestPriority = lowestPriorityValue;
                streamToPlay    = info.Stream;
            }
        }

        if (streamToPlay != null)
        {
            if (streamToPlay != controller.ActiveStream)
            {
                controller.PlayStream(streamToPlay, crossfadeTime);
            }
        }
        else
        {
            controller.PlayStream(null, crossfadeTime);
        }
    }

    /// <summary>
    /// Adds High requests for the new camera's soundscape and music, then removes the same requests
    /// for the previous camera, so names the two cameras share cancel out. A channel is replanned
    /// only when the two cameras resolve to different entries, or, for music, when CompareContents
    /// finds their MusicsToPlay lists differ.
    /// </summary>
    private void OnCameraSwitch(BioCam previousCamera, BioCam activeCamera)
    {
        StreamPriorityInfo musicStreamChanged, bgStreamChanged;
        string[] preMusicStreamChanged;
        if (activeCamera != null)
        {
            bgStreamChanged = TryRequestStream(activeCamera.BackgroundSoundscape, _bgStreams, (int)AudioStream.PriorityType.High, true);
            musicStreamChanged = TryRequestStream(activeCamera.MusicToPlay, _musicStreams, (int)AudioStream.PriorityType.High, true);
            preMusicStreamChanged = activeCamera.MusicsToPlay;
            if (preMusicStreamChanged != null)
            {
                for (int ui = 0; ui < activeCamera.MusicsToPlay.Length; ui++)
                {
                    TryRequestStream(activeCamera.MusicsToPlay[ui], _musicStreams, (int)AudioStream.PriorityType.High, true);
                }
            }
        }
        else
        {
            bgStreamChanged = null;
            musicStreamChanged = null;
            preMusicStreamChanged = null;
        }

        StreamPriorityInfo bgStreamChanged2, musicStreamChanged2;
        string[] preMusicStreamChanged2;
        if (previousCamera != null)
        {
            bgStreamChanged2 = TryRequestStream(previousCamera.BackgroundSoundscape, _bgStreams, (int)AudioStream.PriorityType.High, false);
            musicStreamChanged2 = TryRequestStream(previousCamera.MusicToPlay, _musicStreams, (int)AudioStream.PriorityType.High, false);
            preMusicStreamChanged2 = previousCamera.MusicsToPlay;
            if (preMusicStreamChanged2 != null)
            {
                for (int ui = 0; ui < previousCamera.MusicsToPlay.Length; ui++)
                {
                    TryRequestStream(previousCamera.MusicsToPlay[ui], _musicStreams, (int)AudioStream.PriorityType.High, false);
                }
            }
        }
        else
        {
            bgStreamChanged2 = null;
            musicStreamChanged2 = null;
            preMusicStreamChanged2 = null;
        }

        if (bgStreamChanged != bgStreamChanged2)
        {
            ReplanBackground();
        }

        if (musicStreamChanged != musicStreamChanged2 || !CompareContents(preMusicStreamChanged, preMusicStreamChanged2))
        {
            ReplanMusic();
        }

        // Calculate audio distance
        if (_musicDistanceCalculationPoint != null && activeCamera != null)
        {
            // Squared distance over squared maxDistance, capped at 1. For example, maxDistance 16
            // and a camera 8 away give 64 / 256 = 0.25. Without a point or an active camera, the
            // target is 0.
            float squaredDistance = Vector3.SqrMagnitude(activeCamera.transform.position - _musicDistanceCalculationPoint.transform.position);
            float squaredMax = MathAux.Square(maxDistance);

            if (squaredDistance < squaredMax)
            {
                _cameraDistanceAisacTarget = squaredDistance / squaredMax;
            }
            else
            {
                _cameraDistanceAisacTarget = 1f;
            }
        }
        else
        {
            _cameraDistanceAisacTarget = 0f;
        }
    }

    /// <summary>
    /// True when both are the same reference, or have equal length and every lhs item equals some
    /// rhs item. Order therefore does not matter: {"A","B"} matches {"B","A"}.
    /// </summary>
    public static bool CompareContents(string[] lhs, string[] rhs)
    {
        if (lhs == rhs)
        {
            return true;
        }

        if (lhs == null || rhs == null)
        {
            return false;
        }

        if (lhs.Length != rhs.Length)
        {
            return false;
        }

        bool differenceFound = false;

        for (int i = 0; i < lhs.Length; i++)
        {
            bool inTheOtherList = false;

            for (int j = 0; j < rhs.Length; j++)
            {
                if (lhs[i].Equals(rhs[j]))
                {
                    inTheOtherList = true;
                    break;
                }
            }

            if (!inTheOtherList)
            {
                differenceFound = true;
                break;
            }
        }

        return !differenceFound;
    }

    /// <summary>
    /// Returns the first entry whose EventName equals streamName, or null when none matches or the
    /// list is null.
    /// </summary>
    private static StreamPriorityInfo FindStream(string streamName, List<StreamPriorityInfo> streamList)
    {
        if (streamList != null)
        {
            StreamPriorityInfo result = null;

            for (int i = 0; i < streamList.Count; i++)
            {
                if (string.Equals(streamList[i].EventName, streamName))
                {
                    result = streamList[i];
                    break;
                }
            }

            return result;
        }
        else
        {            
            return null;
        }
    }
    
    /// <summary>
    /// Adds or removes a request on the named stream in the music or background list, then replans
    /// that channel. Returns false without replanning when there is no instance or the name is
    /// empty or not registered.
    /// </summary>
    public static bool RequestStream(string streamName, bool isMusic, int priorityValue, bool addRequest)
    {
        if (_instance != null)
        {
            var streamArray = isMusic ? _instance._musicStreams : _instance._bgStreams;

            if (TryRequestStream(streamName, streamArray, priorityValue, addRequest) != null)
            {
                if (isMusic)
                {
                    _instance.ReplanMusic();
                }
                else
                {
                    _instance.ReplanBackground();
                }

                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Returns the matched entry even when only a removal was made; callers use this to tell
    /// whether a channel is affected.
    /// </summary>
    private static StreamPriorityInfo TryRequestStream(string streamName, List<StreamPriorityInfo> streams, int priorityValue, bool addRequest)
    {
        if (!string.IsNullOrEmpty(streamName))
        {
            var found = FindStream(streamName, streams);

            if (found != null)
            {
                if (addRequest)
                {
                    found.AddRequest(priorityValue);
                }
                else
                {
                    found.RemoveRequest(priorityValue);
                }
            }

            return found;
        }

        return null;
    }

    #endregion

    #region CHANNEL_CONTROLLER

    /// <summary>
    /// Tracks the one stream a channel is playing and crossfades to another.
    /// </summary>
    private class ChannelController
    {
        private AudioStream _activeStream;

        public ChannelController()
        {
            Init();
        }

        public AudioStream ActiveStream
        {
            get { return _activeStream; }
        }

        private void Init()
        {
            _activeStream = null;
        }

        /// <summary>
        /// The new stream fades in, then the old one fades out, both over crossfadeTime. Passing
        /// the active stream again would fade it in and then out, which ReplanOnChannel avoids by
        /// comparing first. A null stream fades out the active one and leaves the channel empty.
        /// </summary>
        public void PlayStream(AudioStream streamToPlay, float crossfadeTime)
        {
            if (streamToPlay != null)
            {
                var oldMusic = _activeStream;

                _activeStream = streamToPlay;
                _activeStream.FadeIn(crossfadeTime);

                if (oldMusic != null)
                {
                    oldMusic.FadeOut(crossfadeTime);
                }
            }
            else
            {
                if (_activeStream != null)
                {
                    _activeStream.FadeOut(crossfadeTime);
                    _activeStream = null;
                }
            }
        }
    }

    #endregion

    /// <summary>
    /// True when any non-player actor with a SuspicionGauge is above NO_SUSPICION or has
    /// HighlyAwareOfAnyThreat set; the loop stops at the first such actor.
    /// </summary>
    private static bool AnyGuardOnSuspiciousSearchOrAwareOfHope()
    {
        bool awareOfHopeOnAnySuspiciousGuard = false;

        if (Actor.allActors != null)
        {
            awareOfHopeOnAnySuspiciousGuard = false;

            for (int i = 0; i < Actor.allActors.Count; i++)
            {
                var actor = Actor.allActors[i];

                if (actor != null && !actor.IsPlayer() && actor.SuspicionGauge != null)
                {
                    if (actor.SuspicionGauge.CurrentSuspicionStage > SuspicionGauge.SuspicionStage.NO_SUSPICION || actor.HighlyAwareOfAnyThreat)
                    {
                        awareOfHopeOnAnySuspiciousGuard = true;
                        break;
                    }
                }
            }
        }

        return awareOfHopeOnAnySuspiciousGuard;
    }
}
