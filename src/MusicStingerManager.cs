/*
 * Plays one of three chapter-specific music stingers (suspicious, combat, capture) and throttles
 * them with two cooldowns measured in real time since startup. Each public Play method first
 * checks the deadline for its own kind, then PlayStinger checks a deadline shared by all kinds,
 * unless the capture stinger forces past it. PlayStinger maps the current chapter to an index into
 * the stinger and cue sheet tables, then starts the cue. Both deadlines move forward only when a
 * cue player comes back non-null, so a failed play leaves them open for a retry.
 */
using UnityEngine;

//-----------------------------------------------------------------------------
// MusicStingerManager
//
// Holds the names of the music stingers for each chapter and takes care of
// playing them.
//
// Episode 4 has different stingers to play.
//-----------------------------------------------------------------------------
public static class MusicStingerManager
{
    //-----------------------------------------------------------------------------
    // Members
    //-----------------------------------------------------------------------------
    private const float minTimeBetweenMusicStingers = 10.0f;
    /// <summary>
    /// Per-kind cooldown. After a suspicious, combat or capture stinger plays, that same kind waits
    /// this long, while any stinger only has to wait the shorter shared gap above.
    /// </summary>
    private const float minTimeBetweenSameMusicStinger = 60.0f;

    private const string CH1_SUSPICIOUS = "MUS_CH1_CombatStinger3";
    private const string CH1_COMBAT = "MUS_CH1_CombatStinger2";
    private const string CH1_CAPTURE = "MUS_CH1_CombatStinger";
    private const string CH4_SUSPICIOUS = "MUS_CH4_StingerAlert";
    /// <summary>
    /// Null, so index 4 of the combat table holds no cue name, and PlayStinger still passes it on
    /// as the cue name.
    /// </summary>
    private const string CH4_COMBAT = null;
    private const string CH4_CAPTURE = "MUS_CH4_StingerCaptured";
    private const string CH1_SHEET = "MUS_CH1";
    private const string CH4_SHEET = "MUS_CH4";
    
    /// <summary>
    /// Deadlines in Time.realtimeSinceStartup seconds, which keeps counting under a changed time
    /// scale; 0 means a stinger can play at once.
    /// </summary>
    private static float nextTimeAbleToPlayMusicStinger = 0.0f;
    private static float nextTimeAbleToPlaySuspiciousStinger = 0.0f;
    private static float nextTimeAbleToPlayCombatStinger = 0.0f;
    private static float nextTimeAbleToPlayCapturedStinger = 0.0f;
    
    // Indexed by chapter
    private static readonly string[]    SuspicousStingers = new string[]    {CH1_SUSPICIOUS   , CH1_SUSPICIOUS   , CH1_SUSPICIOUS   , CH1_SUSPICIOUS   , CH4_SUSPICIOUS   , CH1_SUSPICIOUS   };
    /// <summary>
    /// Parallel to CueSheets: each table has six entries indexed by chapter, and only index 4 takes
    /// the CH4 names and sheet.
    /// </summary>
    private static readonly string[]        CombatStingers = new string[]    {CH1_COMBAT       , CH1_COMBAT       , CH1_COMBAT       , CH1_COMBAT       , CH4_COMBAT       , CH1_COMBAT       };
    private static readonly string[]         CaptureStingers = new string[]    {CH1_CAPTURE      , CH1_CAPTURE      , CH1_CAPTURE      , CH1_CAPTURE      , CH4_CAPTURE      , CH1_CAPTURE      };
    
    /// <summary>
    /// Supplies the cue sheet for the same index used in the stinger table, so a cue and its sheet
    /// always come from the same chapter.
    /// </summary>
    private static readonly string[] CueSheets = new string[] { CH1_SHEET     , CH1_SHEET     , CH1_SHEET     , CH1_SHEET     , CH4_SHEET     , CH1_SHEET     };

    //-----------------------------------------------------------------------------
    // PUBLIC
    //-----------------------------------------------------------------------------

    public static void ResetTimers()
    {
        // Zeroing every deadline lets the next request of any kind play immediately.
        nextTimeAbleToPlayMusicStinger = 0.0f;
        nextTimeAbleToPlaySuspiciousStinger = 0.0f;
        nextTimeAbleToPlayCombatStinger = 0.0f;
        nextTimeAbleToPlayCapturedStinger = 0.0f;
    }

    public static void PlaySuspiciousStinger()
    {
        if( Time.realtimeSinceStartup >= nextTimeAbleToPlaySuspiciousStinger )
        {
            Actor lPlayerActor = Actor.GetPlayer();
            // Plays only if a player exists and is not already pursued; with no player the stinger
            // is skipped and its deadline stays unchanged.
            if( lPlayerActor != null && lPlayerActor.GetIsBeingPursued() == false )
            { 
                if (PlayStinger(SuspicousStingers))
                {
                    nextTimeAbleToPlaySuspiciousStinger = Time.realtimeSinceStartup + minTimeBetweenSameMusicStinger;
                }
            }
        }
    }

    public static void PlayCombatStinger()
    {
        if( Time.realtimeSinceStartup >= nextTimeAbleToPlayCombatStinger )
        {
            if (PlayStinger(CombatStingers))
            {
                nextTimeAbleToPlayCombatStinger = Time.realtimeSinceStartup + minTimeBetweenSameMusicStinger;
            }
        }
    }

    public static void PlayHopeCapturedStinger()
    {
        if( Time.realtimeSinceStartup >= nextTimeAbleToPlayCapturedStinger )
        {
            // forcePlay skips the shared cooldown but not this per-kind one; on success it still
            // pushes the shared deadline back for the other stingers.
            if (PlayStinger(CaptureStingers, true /*forcePlay*/))
            {
                nextTimeAbleToPlayCapturedStinger = Time.realtimeSinceStartup + minTimeBetweenSameMusicStinger;
            }
        }
    }
    
    //-----------------------------------------------------------------------------
    // PRIVATE
    //-----------------------------------------------------------------------------

    private static bool PlayStinger(string[] stinger, bool forcePlay = false)
    {
        if( Time.realtimeSinceStartup >= nextTimeAbleToPlayMusicStinger || forcePlay)
        {
            // Casts the chapter enum to an int index, using the Global value when no
            // ProgressionMgr instance exists.
            int stingerIdx = (int)(GlobalSingletonWrapper<ProgressionMgr>.Instance != null ? GlobalSingletonWrapper<ProgressionMgr>.Instance.CurrentChapter : ProgressionDatabase.EChapter.Global);
            // An index past the end of either table falls back to 0; for example, a chapter value
            // of 7 against six entries plays the index 0 stinger.
            stingerIdx = (stingerIdx < stinger.Length && stingerIdx < CueSheets.Length ? stingerIdx : 0);

            AudioCuePlayer player = AudioCuePlayer.PlayAudioCue(CueSheets[stingerIdx], stinger[stingerIdx], Vector3.zero, AudioCuePlayer.PlaySpeedMatch.AlwaysContinue);
            if(player != null)
            {
                // For example, a suspicious stinger that succeeds at t=100 blocks every stinger
                // until 110 and suspicious ones until 160.
                nextTimeAbleToPlayMusicStinger = Time.realtimeSinceStartup + minTimeBetweenMusicStingers;
                return true;
            }
        }
        
        return false;
    }
}
