/*
 * Pools GameObjects that each carry a CriAtomSource and play one cue at a time. Static factory
 * methods take an idle player from the queue, or create one while fewer than 100 are active, and
 * Activate it; PlayAudioCue then starts it paused and hands it to a play-speed strategy. Each
 * frame an active player follows its target transform and steps its volume fade and occlusion.
 * Once the cue has ended, the player has been played at least once and no holder keeps a
 * reference, it flags itself. On the next Update, Deactivate resets it and either requeues or
 * destroys it. InitializePool must succeed before any cue can play; until then the factories
 * return null.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Diagnostics;

public class AudioCuePlayer : MonoBehaviour
{
	public enum PlaySpeedMatch
	{
		AlwaysContinue,
		MatchPause,
		MatchSpeed,
		OnlyNormalSpeed
	}
	
	/// <summary>
	/// Number of players created up front by InitializePool, and also the default cap on how many
	/// idle players Deactivate keeps queued.
	/// </summary>
	private const int preloadAmount = 32;
	private static int maxPool = preloadAmount;
	/// <summary>
	/// Checked only when the queue is empty: a new player is then created only while fewer than 100
	/// are active, otherwise the request returns null.
	/// </summary>
	private const int maxActive = 100;

	private CriAtomSource source;
	private CriAtomExPlayerOutputAnalyzer analyzer;
	private Fader fader;
	private OcclusionSetter occlusion;
	private string cueSheet;
	private string cueTag;
	/// <summary>
	/// Holds taken through Hold or AddRef minus Release calls; while it is 1 or more the player is
	/// not returned to the pool even after its cue ends, and Deactivate resets it to 0.
	/// </summary>
	private int refCount;
	private PlaySpeedMatchStrategy playSpeedMatchStrategy;
	/// <summary>
	/// Cached by GetLength; calculatedLength false means the next GetLength reads source.length
	/// again.
	/// </summary>
	private long length;
	private bool calculatedLength;
	private DialogEngine.DialogScene ownedDialogScene;
	private CriAtomExPlayback playback;
	private bool hasFiredCueFinishedEvent;
	private Transform followTransform;
	/// <summary>
	/// Set by TryReturnToPool; the Deactivate itself happens on the following Update, so the finish
	/// event and the return are a frame apart.
	/// </summary>
	private bool markedForPoolReturn;
	/// <summary>
	/// Set when a level-loaded message arrives; Deactivate then destroys the player instead of
	/// requeueing it, and nothing clears it on a live player.
	/// </summary>
	private bool markedForDeletion;
	private bool playedFirstTime;
	private System.Diagnostics.Stopwatch stopwatch;
	private AudioElapsedTimeMeasurer timeMeasurer;
	/// <summary>
	/// Passed to every strategy call; the Stopwatch property keeps its stopwatch the same object as
	/// the player's.
	/// </summary>
	private AudioCuePlayerData speedMatchStrategyData;
	
	public event Action OnCueFinished;
	
	#region Properties
	public string Tag
	{
		set { cueTag = value; }
		get { return cueTag; }
	}
	
	public DialogEngine.DialogScene OwnedDialogScene
	{
		get { return ownedDialogScene; }
		set { ownedDialogScene = value; }
	}
	
	public Transform FollowTransform
	{
		get { return followTransform; }
		// Assignments are ignored while the player is inactive, so a pooled player cannot be given
		// a target; Deactivate clears it again.
		set
        {
            if (IsActive())
            {
                followTransform = value;
            }
		}
	}

    private System.Diagnostics.Stopwatch Stopwatch
    {
        get { return stopwatch; }
        // Setting it, including to null, also updates speedMatchStrategyData, so the strategies
        // and the player always share one stopwatch.
        set 
        {
            stopwatch = value;
            speedMatchStrategyData.Stopwatch = stopwatch;
        }
    }
	#endregion
	
	#region Debug
	public string CueName
	{ get { return source != null? source.cueName : "null"; } }

	/// <summary>
	/// Reports Error rather than throwing when no source exists.
	/// </summary>
	public CriAtomSource.Status Status
	{ get { return source != null? source.status : CriAtomSource.Status.Error; } }

	public float Pitch
	{
		get { return source.pitch; }
		set { source.pitch = value; }
	}

	public static bool PoolInitialized
	{ get { return cuePlayerPool != null; } }

	public static List<AudioCuePlayer> Debug_GetActiveCuePlayers
    { get { return activeCuePlayers; } }

	public static bool Debug_PoolEnabled
    { get { return maxPool > 0; } }
	#endregion
		
	#region Initialization
	// Must called once before the pool is used
	public static void InitializePool(bool canReinitialize)
	{
		// With canReinitialize false a second call does nothing. On reinitialize both lists are
		// emptied and the old parent destroyed, which destroys every player still parented under
		// it, before 32 fresh players are created.
		if(PoolInitialized == false || canReinitialize)
		{
			// If the app is shutting down or the CRI plugin is not initialized nothing happens
			// here, and PlayAudioCue keeps returning null.
			if(InitializePool_Validate())
			{
				if(PoolInitialized)
                {
					cuePlayerPool.Clear();
					activeCuePlayers.Clear();
					
					Destroy(poolParent.gameObject);
					poolParent = null;
				}
				
				var parentGameObject = new GameObject();
				poolParent = parentGameObject.transform;
				poolParent.name = "~^ AudioCuePlayer Pool";
				// Keeps the parent, and through parenting the pooled players, alive across scene
				// loads.
				DontDestroyOnLoad(parentGameObject);
				
				cuePlayerPool = new Queue<AudioCuePlayer>(preloadAmount);
				activeCuePlayers = new List<AudioCuePlayer>();
				for(int i = 0; i < preloadAmount; i++)
                {
					cuePlayerPool.Enqueue(CreateNewAudioCuePlayer());
				}
			}
		}
	}
	
	private static bool InitializePool_Validate()
	{
		return GlobalAppController.IsShuttingDown == false && CriAtomPlugin.isInitialized == true;
	}
	#endregion
	
	#region Playing audio
	/// <summary>
	/// These overloads fill in volume 1, pitch 0 and PlaySpeedMatch.MatchPause for whatever is
	/// omitted.
	/// </summary>
	public static AudioCuePlayer PlayAudioCue(string cueSheetName, string cueName, Vector3 position)
	{
		return PlayAudioCue(cueSheetName, cueName, position, 1f, 0f, PlaySpeedMatch.MatchPause);
	}
	
	public static AudioCuePlayer PlayAudioCue(string cueSheetName, string cueName, Vector3 position, float volume, float pitch)
	{
		return PlayAudioCue(cueSheetName, cueName, position, volume, pitch, PlaySpeedMatch.MatchPause);
	}
	
	public static AudioCuePlayer PlayAudioCue(string cueSheetName, string cueName, Vector3 position, PlaySpeedMatch reaction)
	{
		return PlayAudioCue(cueSheetName, cueName, position, 1f, 0f, reaction);
	}
	
	public static AudioCuePlayer PlayAudioCue(string cueSheetName, string cueName, Vector3 position, float volume, float pitch, PlaySpeedMatch reaction)
	{
		var newAudio = PrepareAudioCueForPlaying(cueSheetName, cueName, position, volume, pitch, reaction);
		// A null result means preparation failed and nothing is played.
		if(newAudio != null)
        {
			newAudio.PlayFirstTime();
		}
		return newAudio;
	}
	
	/// <summary>
	/// Prepare overloads return an activated but unstarted player; the caller starts it with Play,
	/// and until then TryReturnToPool keeps it active because playedFirstTime is false.
	/// </summary>
	public static AudioCuePlayer PrepareAudioCueForPlaying(string cueSheetName, string cueName, Vector3 position)
	{
		return PrepareAudioCueForPlaying(cueSheetName, cueName, position, PlaySpeedMatch.MatchPause);
	}
	
	public static AudioCuePlayer PrepareAudioCueForPlaying(string cueSheetName, string cueName, Vector3 position, PlaySpeedMatch reaction)
	{
		return PrepareAudioCueForPlaying(cueSheetName, cueName, position, 1f, 0f, reaction);
	}
	
	public static AudioCuePlayer PrepareAudioCueForPlaying(string cueSheetName, string cueName, Vector3 position, float volume, float pitch)
	{
		return PrepareAudioCueForPlaying(cueSheetName, cueName, position, volume, pitch, PlaySpeedMatch.MatchPause);
	}
	
	public static AudioCuePlayer PrepareAudioCueForPlaying(string cueSheetName, string cueName, Vector3 position, float volume, float pitch, PlaySpeedMatch reaction)
	{
		// Null or empty names return null before any player is taken from the pool.
		if(string.IsNullOrEmpty(cueSheetName) || string.IsNullOrEmpty(cueName))
		{
			return null;			
		}
		
        if(PlayAudioCue_Validate())
		{
			AudioCuePlayer cuePlayer;
			// Sources in order: an idle queued player, then a new one while under maxActive, else
			// null. Example: queue empty and 100 players active gives null.
			if(PoolInitialized == true && cuePlayerPool.Count > 0)
            {
				cuePlayer = cuePlayerPool.Dequeue();
			}
            else if(activeCuePlayers.Count < maxActive)
            {
				cuePlayer = CreateNewAudioCuePlayer();
			}
            else
            {
				return null;
			}
			
			if(cuePlayer != null)
            {
				// Listed as active before Activate so StopTag and the debug list can reach it.
				activeCuePlayers.Add(cuePlayer);		
				cuePlayer.Activate(cueSheetName, cueName, position, volume, pitch, reaction);
			}
			return cuePlayer;
		}
		else
        {
			return null;
		}
	}
	
	private static bool PlayAudioCue_Validate()
	{
		return PoolInitialized && InitializePool_Validate();
	}
	
	private static AudioCuePlayer CreateNewAudioCuePlayer()
	{
		// Components are added while the GameObject is inactive, so Awake and OnEnable first run
		// when Activate sets it active. The new player is parented under poolParent but not
		// queued.
		var obj = new GameObject();
		obj.SetActive(false);
		DontDestroyOnLoad(obj);
		obj.name = "~AudioCuePlayer";
		obj.transform.parent = poolParent;
		AudioCuePlayer player = obj.AddComponent<AudioCuePlayer>();
		player.source = obj.AddComponent<CriAtomSource>();
		player.fader = new Fader();
		player.occlusion = new OcclusionSetter(player.source);
		player.cueSheet = null;
		player.source.cueSheet = null;
		player.source.cueName = null;
		player.length = 0;
		player.calculatedLength = false;
		player.markedForPoolReturn = false;
		player.markedForDeletion = false;
		player.speedMatchStrategyData = new AudioCuePlayerData(player, player.source);

		return player;
	}
	
	void Awake () 
	{
		// Registered for the player's whole lifetime, including while it sits in the pool;
		// OnDestroy unregisters it.
		TimeManager.RegisterOnPlaySpeedChangedCallback(OnPlaySpeedChange);
	}
    
	private static Queue<AudioCuePlayer> cuePlayerPool;
	private static List<AudioCuePlayer> activeCuePlayers;
	private static Transform poolParent;

	// Same as OnEnable, but when the object is pulled out of the pool
	private void Activate(string cueSheetName, string cueName, Vector3 position, float volume, float pitch, PlaySpeedMatch reaction)
	{
        // Does nothing if already active, so an active player is never reconfigured.
        if(IsActive() == false)
        {
            transform.position = position;
            // cueSheet is set before SetActive(true) so OnEnable requests this sheet; Deactivate
            // leaves cueSheet in place so OnDisable releases the same one.
            this.cueSheet = cueSheetName;
            source.cueSheet = cueSheetName;
            this.source.cueName = cueName;
            this.source.pitch = pitch;
            this.source.volume = volume;
            playSpeedMatchStrategy = PlaySpeedMatchStrategy.GetFromTypeCode(reaction);
            occlusion.Reset();
            cueTag = null;
            hasFiredCueFinishedEvent = false;
            playedFirstTime = false;
            gameObject.SetActive(true);
            calculatedLength = false;
            // Each activation gets a new stopwatch and measurer, assigned through the property so
            // speedMatchStrategyData shares it.
            Stopwatch = new System.Diagnostics.Stopwatch();
            timeMeasurer = new AudioElapsedTimeMeasurer(this, Stopwatch);
        }
    }

	// Turns on the source, which plays it
	private void PlayFirstTime()
	{
		// The cue is started paused, then the strategy receives the current play speed and decides
		// how playback proceeds.
		source.Pause(true);
		playback = source.Play();
		Stopwatch.Start();
		playedFirstTime = true;
		OnPlayFirstTime(TimeManager.CurrentPlaySpeed);
	}
	#endregion
	
	#region Stopping and pooling audio
    private void Deactivate()
	{
		if(IsActive())
        {
			source.StopImmediate();

			if(analyzer != null)
            {
				source.DetachFromAnalyzer(analyzer);
				analyzer = null;
			}
			
			// Clears the pause so a reused source does not start its next cue with it.
			source.Pause(false);
			// Disabling here runs OnDisable, which releases the cue sheet.
			this.gameObject.SetActive(false);
			// Restores the defaults a reused player starts from; Activate sets pitch, volume and
			// strategy again on its next use.
			playSpeedMatchStrategy = AlwaysContinueStrategy.Instance;
			source.pitch = 0;
			source.startTime = 0;
			fader.Stop();
			source.use3dPositioning = true;
			length = 0;
			calculatedLength = false;
			source.source.ResetParameters();
            hasFiredCueFinishedEvent = false;
            // Drops every subscriber so listeners from this use are not called for the next cue.
            OnCueFinished = null;
            refCount = 0;
            ForgetSubtitle();
            ForgetTimeMeasurerAndStopwatch();
            markedForPoolReturn = false;

            if(transform.parent != poolParent)
            {
                transform.parent = poolParent;
            }

			followTransform = null;
			
			activeCuePlayers.Remove(this);
			// Requeued only while fewer than maxPool (32) idle players are queued and no level
			// load has marked it; otherwise destroyed. Example: with 32 already queued, a finished
			// player is destroyed.
			if(PoolInitialized && cuePlayerPool.Count < maxPool && !markedForDeletion)
            {
				cuePlayerPool.Enqueue(this);
			}
            else
            {
                // Only destroy if deemed necessary and in order to keep the pool capacity we don't allow too many pre-loaded audio cue players
                Destroy(gameObject);
            }
		}
	}
	
	#endregion
	
	#region Event Functions
	
	private void OnEnable()
	{
		if(string.IsNullOrEmpty(cueSheet) == false)
        {
			CueSheetManager.RequestCueSheet(cueSheet);
		}
	}
	
	private void OnDisable()
	{
		if(string.IsNullOrEmpty(cueSheet) == false)
        {
			CueSheetManager.ReleaseCueSheet(cueSheet);
		}
	}
	
	private void OnDestroy()
	{
		TimeManager.UnregisterOnPlaySpeedChangedCallback(OnPlaySpeedChange);
        StopSubtitle(true);
        ForgetTimeMeasurerAndStopwatch();
    }
	
	private void OnLevelWasLoaded()
	{
		markedForDeletion = true;
	}
	#endregion
	
	#region Playing and pausing audio
	// For when object first played, then again after being pulled out of the pool
	private void OnPlayFirstTime(TimeManager.PlaySpeed playSpeed)
    {
		if(playback.status != CriAtomExPlayback.Status.Removed)
		{
			playSpeedMatchStrategy.OnPlayFirstTime(speedMatchStrategyData, playSpeed);
		}
	}

	private void OnPlaySpeedChange(TimeManager.PlaySpeed playSpeed)
    {
		// Checks the component's enabled flag, not whether its GameObject is active.
		if(enabled && playback.status != CriAtomExPlayback.Status.Removed)
		{
			playSpeedMatchStrategy.OnPlaySpeedChange(speedMatchStrategyData, playSpeed);
		}
	}
	#endregion

	#region Per-frame update
	void Update()
	{
		if(markedForPoolReturn)
		{
			Deactivate();
		}
		else if(source.status == CriAtomSource.Status.Playing)
		{
            UpdatePosition();
			UpdateFade();
			occlusion.Update();
		}
        else
        {
            TryFireFinishEvent();
            TryReturnToPool();
        }
	}

	private void UpdatePosition()
    {
        if(followTransform != null)
        {
            transform.position = followTransform.position;
        }
    }

	private void UpdateFade()
	{
		if(fader.IsFading())
		{
            // Steps the fade with TimeManager.RealtimeDeltaTime and writes the result straight
            // back to the source volume.
            source.volume = fader.Update(source.volume, TimeManager.RealtimeDeltaTime);
        }
	}
	
	private void TryFireFinishEvent()
    {
        // Fires at most once per play; Restart and RestartNewCue clear the flag so the next end
        // fires again. Only PlayEnd counts, so a cue ended by Stop, whose status is Stop, does not
        // raise it.
        if(!hasFiredCueFinishedEvent && source.status == CriAtomSource.Status.PlayEnd)
        {
            if(OnCueFinished != null)
            {
                OnCueFinished();
            }
			hasFiredCueFinishedEvent = true;
            ForgetTimeMeasurerAndStopwatch();
        }
    }
	
	private void TryReturnToPool()
    {
        // A Stop or Error status also qualifies, but a prepared player that was never played does
        // not.
        if(refCount < 1 && playedFirstTime && IsFinishedOrStopped())
        {
            markedForPoolReturn = true;
            return;
        }
    }
	#endregion

    private void StopSubtitle(bool logWarning = false)
    {
        // Ends the owned dialog scene through DialogEngine and drops the reference; nothing
        // happens if either is null.
        if(OwnedDialogScene != null && DialogEngine.Instance != null)
        {
            DialogEngine.Instance.EndDialog(OwnedDialogScene);
            ownedDialogScene = null;
        }
    }

    private void CheckForForgettingSubtitle()
    {
        if(source.status == CriAtomSource.Status.PlayEnd)
        {
            ForgetSubtitle();
        }
    }

    private void ForgetSubtitle()
    {
        ownedDialogScene = null;
    }

    private void ForgetTimeMeasurerAndStopwatch()
    {
        // A stopped stopwatch is started before being dropped. Assigning null through the property
        // also clears the copy in speedMatchStrategyData, and the measurer is detached from this
        // player.
        if(Stopwatch != null)
        {
            if(!Stopwatch.IsRunning)
            {
                Stopwatch.Start();
            }
            Stopwatch = null;
        }
        if(timeMeasurer != null)
        {
            timeMeasurer.CuePlayer = null;
            timeMeasurer = null;
        }
    }

	#region Pool iteration
	public static void StopTag(string cueTag)
	{
        if(activeCuePlayers != null)
        {
            // Iterates from the end so entries removed from the list during the loop are not
            // skipped. A null tag matches every player whose tag is still null, which is what
            // Activate sets.
            for(int i = activeCuePlayers.Count - 1; i >= 0; i--)
            {
                if(string.Equals(activeCuePlayers[i].cueTag, cueTag))
                {
                    activeCuePlayers[i].Stop();
                }
            }
        }
	}
	#endregion

    #region Playing
    public void Play()
    {
        // The first call starts the prepared cue; later calls replay it from the start.
        if (playedFirstTime)
        {
            Restart();
        }
        else
        {
            PlayFirstTime();
        }
    }

    public static void Play(AudioCuePlayer player)
    {
        if(player != null)
        {
            player.Play();
        }
    }
    #endregion

    #region Occlusion
    public static void ApplyOcclusion(AudioCuePlayer player)
    {
        ApplyOcclusion(player, false);
    }

    public static void ApplyOcclusion(AudioCuePlayer player, bool updateAutomatically)
    {
        if(player != null)
        {
            player.ApplyOcclusion(updateAutomatically);
        }
    }

    /// <summary>
    /// Sets occlusion immediately; true then keeps fading toward new values while playing, false
    /// stops automatic updates.
    /// </summary>
    public void ApplyOcclusion(bool updateAutomatically)
    {
        occlusion.UpdateNow(updateAutomatically);
    }
    #endregion

	#region Calculable state information
	public bool IsActive()
    {
        return gameObject.activeInHierarchy;
    }
    #endregion
	
	#region Reference counting
	public static bool AddRef(AudioCuePlayer cuePlayer)
	{
		bool executed = cuePlayer != null;
		if(executed)
		{
			cuePlayer.AddRef();
		}
		return executed;
	}
	
	public void AddRef()
    {
        Hold();
    }

	public void Hold()
	{
		++refCount;
	}
	
	public void Release()
	{	
		--refCount;
		
		// When the last hold is released, a player moved under some other parent is put back under
		// poolParent.
		if(refCount < 1 && transform.parent != poolParent && transform.parent != null)
        {
			transform.parent = poolParent;
		}
	}

	public static bool StopAndRelease(ref AudioCuePlayer cuePlayer)
    {
        if(cuePlayer != null)
        {
            // Returns whether it was playing before the stop, and nulls the caller's variable
            // either way.
            var isPlaying = cuePlayer.IsPlaying();
            cuePlayer.StopAndRelease();
            cuePlayer = null;
            return isPlaying;
        }
        else
        {
            return false;
        }
    }

	// releases and nulls out
	public static bool Release(ref AudioCuePlayer cuePlayer)
	{
        if(cuePlayer != null)
        {
            cuePlayer.Release();
            cuePlayer = null;
            return true;
        }
        else
        {
            return false;
        }
	}

	// Only releases and nulls out if player is stopped
	public static bool ReleaseIfStopped(ref AudioCuePlayer cuePlayer)
	{
		if(cuePlayer != null)
		{
			// A player that is still playing or paused is left held and the caller's variable
			// kept.
			if(cuePlayer.IsFinishedOrStopped())
            {
				cuePlayer.Release();
				cuePlayer = null;
				return true;
			}
            else
            {
				return false;
			}
		}
        else
        {
			return false;
		}
	}

    public void StopAndRelease()
    {
        Stop();
        Release();
    }
	#endregion
	
	#region Stopping and pooling audio
	/// <summary>
	/// Replays the current cue from the start. After a finish or Stop the stopwatch and measurer
	/// are already null, so timing is reset only when restarting a cue that had not ended.
	/// </summary>
	public void Restart()
    {
		source.Stop();
        playback = source.Play();
        if(Stopwatch != null)
        {
            RestartStopWatch();
        }
        if(timeMeasurer != null)
        {
            timeMeasurer.CuePlayer = this;
        }
		hasFiredCueFinishedEvent = false;
	}
	
	/// <summary>
	/// Unlike Restart, leaves the stopwatch and measurer untouched.
	/// </summary>
	public void RestartNewCue(string cueName)
    {
		source.Stop();
		source.cueName = cueName;
		playback = source.Play();
		hasFiredCueFinishedEvent = false;
	}
	
	public void Stop()
	{
        // If the cue already ended, the scene reference is dropped first so StopSubtitle leaves
        // that dialog running; otherwise the dialog ends with the audio.
        CheckForForgettingSubtitle();
		source.Stop();
		fader.Stop();
        StopSubtitle();
        ForgetTimeMeasurerAndStopwatch();
    }
	
	public void StartFade(float targetVolume, float rate)
    {
        // The fade direction comes from the current volume; see Fader.StartFade.
        fader.StartFade(targetVolume, source.volume, rate);
    }

	public void SetVolume(float volume)
    {
        source.volume = volume;
        // Cancels any fade in progress so UpdateFade cannot overwrite the value set here.
        fader.Stop();
    }

	public void SetPitch(float pitch)
    {
		source.pitch = pitch;
	}
	
	public bool IsFinishedOrStopped()
	{
		return source.status == CriAtomSource.Status.PlayEnd
            || source.status == CriAtomSource.Status.Error
            || source.status == CriAtomSource.Status.Stop;
	}
	
	public bool IsPlaying()
	{
		// A paused source counts as not playing.
		return !IsFinishedOrStopped() && !source.IsPaused();
	}

    public bool IsPlayingOrPreparing()
    {
        // True before the first Play even though nothing is audible yet.
        return IsPlaying() || !playedFirstTime;
    }

    public long GetTime()
    {
        return playedFirstTime ? source.time : 0;
    }

    public long GetLength()
    {
        // Read from the source once per activation; Activate and Deactivate clear the cache.
        if(!calculatedLength)
        {
            length = source.length;
            calculatedLength = true;
        }

        return length;
    }

    public string GetCueName()
    {
        return source.cueName;
    }

    public IElapsedTimeMeasurer GetElapsedTimeMeasurer()
    {
        // After the measurer is forgotten on finish or Stop, callers get a fresh
        // RealTimeElapsedTimeMeasurer instead of this cue's timing.
        return timeMeasurer != null?
            new ReadOnlyElapsedTimeMeasurer(timeMeasurer) : new RealTimeElapsedTimeMeasurer();
    }

    public CriAtomExPlayerOutputAnalyzer GetRMSAnalyzer()
    {
        if(analyzer == null)
        {
            // Created and attached only on the first request; Deactivate detaches and drops it.
            analyzer = new CriAtomExPlayerOutputAnalyzer(new CriAtomExPlayerOutputAnalyzer.Type[1]);
            source.AttachToAnalyzer(analyzer);
        }

        return analyzer;
    }

    private void RestartStopWatch()
    {
        Stopwatch.Reset();
        Stopwatch.Start();
    }
	#endregion

	#region Helpers
	/// <summary>
	/// Moves a value toward a target at a constant rate per second and stops on reaching it; used
	/// for cue volume and for the occlusion value.
	/// </summary>
	private class Fader
	{
		private bool _fading;
		private float _fadeRate;
		private float _targetVolume;

		public Fader()
		{
			_fading = false;
		}

		public void StartFade(float targetVolume, float currentVolume, float fadeRate)
		{
			// The target is clamped to 0..1 and the rate's sign forced toward it, so callers may
			// pass either sign. Example: current 0.2, target 0.8, rate -0.5 gives +0.5.
			_targetVolume = Mathf.Clamp01(targetVolume);
			if(currentVolume < _targetVolume)
			{
				_fadeRate = fadeRate < 0f ? -fadeRate : fadeRate;
			}
			else
			{
				// When current equals target the rate is made negative, and the first Update
				// clamps to the target and ends the fade.
				_fadeRate = fadeRate > 0f ? -fadeRate : fadeRate;
			}
			_fading = true;
		}

		public void Stop()
		{
			_fading = false;
		}

		public bool IsFading()
		{
			return _fading;
		}

		public float Update(float volume, float deltaTime)
		{
			// Example: volume 1, target 0.3, rate -2 and delta 0.5 give 0, which is below 0.3, so
			// 0.3 is returned and fading stops.
			float newVolume = volume + _fadeRate * deltaTime;
			if(_fadeRate < 0f)
			{
				if(newVolume < _targetVolume)
				{
					newVolume = _targetVolume;
					_fading = false;
				}
			}
			else if(newVolume > _targetVolume)
			{
				newVolume = _targetVolume;
				_fading = false;
			}
			return newVolume;
		}
	}

	/// <summary>
	/// Drives the "Occlusion" AISAC on the source: 1 when a line from source to listener hits the
	/// FSMaterialLayer mask, else 0, either set at once or faded at 2 per second, so a full change
	/// takes 0.5 seconds.
	/// </summary>
	private class OcclusionSetter
	{
		private const float FADE_RATE = 2f;
		private const float MOVE_THRESH = 0.3f;

		private CriAtomSource source;
		private Fader fader;
		private Vector3 lastListenerPos;
		private Vector3 lastSourcePos;
		private float lastSet;
		private bool autoUpdate;

		public OcclusionSetter(CriAtomSource source)
		{
			this.source = source;
			fader = new Fader();
		}

		public void Reset()
		{
			autoUpdate = false;
			// Max-valued positions make the next automatic update see movement and recompute the
			// target.
			lastListenerPos = lastSourcePos = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
			SetAisac(0f);
		}

		public void UpdateNow(bool enableAuto)
		{
			if(CriAtomListener.activeListener != null)
			{
				Vector3 listenerPos = CriAtomListener.activeListener.transform.position;
				Vector3 sourcePos = source.transform.position;
				SetAisac(CalculateTargetOcclusionValue(sourcePos, listenerPos));
				lastListenerPos = listenerPos;
				lastSourcePos = sourcePos;
			}
			else
			{
				// With no listener the positions are reset so the first update after a listener
				// appears recomputes.
				lastListenerPos = lastSourcePos = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
			}

			autoUpdate = enableAuto;
			if(!autoUpdate)
			{
				fader.Stop();
			}
		}

		private void SetAisac(float value)
		{
			// Only changes are sent to the source; lastSet starts at 0.
			if(lastSet != value)
			{
				source.SetAisac("Occlusion", lastSet = value);
			}
		}

		public void Update()
		{
			// Runs only while the cue is playing and after UpdateNow enabled automatic updates.
			if(autoUpdate)
			{
				UpdateFadeTarget();
				if(fader.IsFading())
				{
					SetAisac(fader.Update(lastSet, TimeManager.RealtimeDeltaTime));
				}
			}
		}

		private void UpdateFadeTarget()
		{
			if(CriAtomListener.activeListener != null)
			{
				Vector3 listenerPos = CriAtomListener.activeListener.transform.position;
				Vector3 sourcePos = source.transform.position;
				// A new target and fade start only when source or listener is not approximately
				// where it was, per MathAux.Approx with tolerance 0.3, so an unmoving scene does
				// not linecast every frame.
				if(!MathAux.Approx(lastSourcePos, sourcePos, MOVE_THRESH) || !MathAux.Approx(lastListenerPos, listenerPos, MOVE_THRESH))
				{
					float target = CalculateTargetOcclusionValue(sourcePos, listenerPos);
					lastListenerPos = listenerPos;
					lastSourcePos = sourcePos;
					fader.StartFade(target, lastSet, FADE_RATE);
				}
			}
		}

		private float CalculateTargetOcclusionValue(Vector3 source, Vector3 listener)
		{
			return TestOcclusion(source, listener) ? 1f : 0f;
		}

		public static bool TestOcclusion(Vector3 source, Vector3 listener)
		{
			int layerMask = RepubliqueCollision.FSMaterialLayer;
			return Physics.Linecast(source, listener, layerMask);
		}
	}
	#endregion
}
