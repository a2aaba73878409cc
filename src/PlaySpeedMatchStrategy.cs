using UnityEngine;

/// <summary>
/// Container for all the necessary data on an AudioCuePlayer.
/// </summary>
public class AudioCuePlayerData
{
    private AudioCuePlayer cuePlayer = null;
    private CriAtomSource source = null;
    /// <summary>
    /// Null unless a caller assigns it. Once set, it stops while the cue is paused, so it measures
    /// only playing time.
    /// </summary>
    private System.Diagnostics.Stopwatch stopwatch = null;

    #region Properties

    public AudioCuePlayer CuePlayer { get { return cuePlayer; } }

    public System.Diagnostics.Stopwatch Stopwatch
    {
        get { return stopwatch; }
        set { stopwatch = value; }
    }

    #endregion

    #region Constructors

    public AudioCuePlayerData(AudioCuePlayer cuePlayer, CriAtomSource source)
    {
        this.cuePlayer = cuePlayer;
        this.source = source;

        stopwatch = null;
    }

    #endregion

    #region Public Methods

    public void PauseCue()
    {
        // The stopwatch pauses along with the cue. The IsRunning checks keep Stop and Start paired
        // with the current state.
        source.Pause(true);

        if (stopwatch != null)
        {
            if (stopwatch.IsRunning)
            {
                stopwatch.Stop();
            }
        }
    }

    public void ResumeCue()
    {
        source.Pause(false);

        if (stopwatch != null)
        {
            if (!stopwatch.IsRunning)
            {
                stopwatch.Start();
            }
        }
    }

    #endregion
}

/// <summary>
/// Abstract base for playspeedmatch strategies.
/// All derived classes should be singletons.
/// </summary>
public abstract class PlaySpeedMatchStrategy
{
    #region Public Methods

    /// <summary>
    /// Executes when player begins playing the cue. Default behavior is to call
    /// OnPlaySpeedChange().
    /// </summary>
    /// <param name="cuePlayerData"></param>
    /// <param name="playSpeed"></param>
    public virtual void OnPlayFirstTime(AudioCuePlayerData cuePlayerData, TimeManager.PlaySpeed playSpeed)
    {
        // A cue that starts during pause or slow motion begins in the state its strategy gives
        // that speed.
        OnPlaySpeedChange(cuePlayerData, playSpeed);
    }

    /// <summary>
    /// Executes whenever the playspeed changes from slow -> normal : normal -> slow.
    /// 
    /// Called by TimeManager when these changes happen to play/pause/resume/change 
    /// cuePlayers based on their strategy.
    /// </summary>
    /// <param name="cuePlayerData"></param>
    /// <param name="playSpeed"></param>
    public abstract void OnPlaySpeedChange(AudioCuePlayerData cuePlayerData, TimeManager.PlaySpeed playSpeed);

    /// <summary>
    /// Returns the appropriate strategy object for the typecode.
    /// </summary>
    /// <param name="playSpeed"></param>
    /// <returns></returns>
    public static PlaySpeedMatchStrategy GetFromTypeCode(AudioCuePlayer.PlaySpeedMatch playSpeed)
    {
        // Unknown values are logged and return null, so callers must handle a missing strategy.
        switch (playSpeed)
        {
            case AudioCuePlayer.PlaySpeedMatch.AlwaysContinue:
                return AlwaysContinueStrategy.Instance;
            case AudioCuePlayer.PlaySpeedMatch.MatchPause:
                return MatchPauseStrategy.Instance;
            case AudioCuePlayer.PlaySpeedMatch.MatchSpeed:
                return MatchSpeedStrategy.Instance;
            case AudioCuePlayer.PlaySpeedMatch.OnlyNormalSpeed:
                return OnlyNormalSpeedStrategy.Instance;
            default:
                Debug.LogError("[PlaySpeedMatchStrategy] Unknown PlaySpeedMatch type.");
                return null;
        }
    }

    #endregion
}

/// <summary>
/// Strategy that always plays at normal speed.
/// </summary>
public class AlwaysContinueStrategy : PlaySpeedMatchStrategy
{
    #region Singleton Instantiation

    private static AlwaysContinueStrategy instance = null;
    private AlwaysContinueStrategy() { }

    public static AlwaysContinueStrategy Instance
    {
        get
        {
            // Created on first access. Strategies hold no state, so one instance serves every cue
            // player.
            if (instance == null)
            {
                instance = new AlwaysContinueStrategy();
            }
            return instance;
        }
    }
    #endregion

    #region Public Methods

    /// <summary>
    /// Resumes without looking at the speed, so the cue plays even if it starts during pause.
    /// </summary>
    public override void OnPlayFirstTime(AudioCuePlayerData cuePlayerData, TimeManager.PlaySpeed playSpeed)
    {
        // just play the cue, we don't care about speed
        cuePlayerData.ResumeCue();
    }

    /// <summary>
    /// Intentionally empty: the cue keeps playing at normal pitch through pause and slow motion.
    /// </summary>
    public override void OnPlaySpeedChange(AudioCuePlayerData cuePlayerData, TimeManager.PlaySpeed playSpeed) { }

    #endregion
}

/// <summary>
/// Strategy that only pauses the AudioCuePlayer during pause. At slow-mo it's normal 
/// speed.
/// </summary>
public class MatchPauseStrategy : PlaySpeedMatchStrategy
{
    #region Singleton Instantiation
    private static MatchPauseStrategy instance = null;
    private MatchPauseStrategy() { }

    public static MatchPauseStrategy Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new MatchPauseStrategy();
            }
            return instance;
        }
    }
    #endregion

    #region Public Methods

    public override void OnPlaySpeedChange(AudioCuePlayerData cuePlayerData, TimeManager.PlaySpeed playSpeed)
    {
        // Slow motion resumes the cue with its pitch left unchanged.
        if (playSpeed == TimeManager.PlaySpeed.PAUSE_MODE)
        {
            cuePlayerData.PauseCue();
        }
        else
        {
            cuePlayerData.ResumeCue();
        }
    }

    #endregion
}

/// <summary>
/// Strategy that always matches with the play speed. That is, when playspeed 
/// is normal, the cue plays at normal speed. And vice versa.
/// </summary>
public class MatchSpeedStrategy : PlaySpeedMatchStrategy
{
    #region Singleton Instantiation

    private static MatchSpeedStrategy instance = null;
    private MatchSpeedStrategy() { }

    public static MatchSpeedStrategy Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new MatchSpeedStrategy();
            }
            return instance;
        }
    }

    #endregion

    #region Public Methods

    public override void OnPlaySpeedChange(AudioCuePlayerData cuePlayerData, TimeManager.PlaySpeed playSpeed)
    {
        // Pause keeps the current pitch. Normal speed resets the pitch to 0, which undoes the
        // slow-mode pitch.
        if (playSpeed == TimeManager.PlaySpeed.PAUSE_MODE)
        {
            cuePlayerData.PauseCue();
        }
        else if (playSpeed == TimeManager.PlaySpeed.SLOW_MODE)
        {
            cuePlayerData.CuePlayer.Pitch = TimeManager.Cents;
            cuePlayerData.ResumeCue();
        }
        else
        {
            cuePlayerData.CuePlayer.Pitch = 0.0f;
            cuePlayerData.ResumeCue();
        }
    }

    #endregion
}

/// <summary>
/// Strategy that always plays at normal speed and is only played during normal speed.
/// </summary>
public class OnlyNormalSpeedStrategy : PlaySpeedMatchStrategy
{
    #region Singleton Instantiation
    private static OnlyNormalSpeedStrategy instance = null;
    private OnlyNormalSpeedStrategy() { }

    public static OnlyNormalSpeedStrategy Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new OnlyNormalSpeedStrategy();
            }
            return instance;
        }
    }

    #endregion

    #region Public Methods

    public override void OnPlaySpeedChange(AudioCuePlayerData cuePlayerData, TimeManager.PlaySpeed playSpeed)
    {
        // The cue is paused in both slow and pause modes.
        if (playSpeed == TimeManager.PlaySpeed.DEFAULT_SPEED)
        {
            cuePlayerData.ResumeCue();
        }
        else
        {
            cuePlayerData.PauseCue();
        }
    }

    #endregion
}
