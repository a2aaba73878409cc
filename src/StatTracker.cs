/*
 * Accumulates per-episode play statistics for a five-episode game, turns them into completion
 * percentages and platform achievement unlocks, and persists the whole tracker to per-slot save
 * data. StatTracker owns an array of five EpisodeStats objects plus a current-episode reference
 * into that array. Gameplay hooks resolve an EChapter to an array index and forward the event to
 * that episode's object, which increments and caps its counters and re-checks the matching
 * achievement. Achievements unlock only once a computed percentage reaches 100, and a set of
 * chapter lookups maps each chapter to the achievement or leaderboard it affects. Saving flushes
 * cached stealth counts and queued analytics, then stores the tracker as a Base64 string; loading
 * reverses that, and PostDeserialize reapplies the hard-coded per-episode totals.
 */
using UnityEngine;

using System;
using System.IO;
using System.Collections.Generic;

using ES2Internal;
using Serialization;

using EventMessage = GameAnalyticsEvent.EventMessage;
using PlatformVersioningSystem;
using EChapter = ProgressionDatabase.EChapter;

#pragma warning disable CS0219

/// <summary>
/// keeps track of the cumulative stats for the entire game
/// includes time spent playing the game
/// objectives completed
/// etc
/// </summary>
public class StatTracker
{
    /// <summary>
    /// achievement identifiers
    /// </summary>
    public enum AchievementNames
    {
        /// <summary>
        /// zager_tapes
        /// </summary>
        ACH_EP1_ZAGER_TAPES = 0,

        /// <summary>
        /// poi_scans
        /// </summary>
        ACH_EP1_POI,

        /// <summary>
        /// desks
        /// </summary>
        ACH_EP1_COLLECTIBLES,

        /// <summary>
        /// workstation_monitors 
        /// </summary>
        ACH_EP1_CAMERAS,

        /// <summary>
        /// all_achievements
        /// </summary>
        ACH_EP1_COMPLETE,

        /// <summary>
        /// zager_tapes
        /// </summary>                    
        ACH_EP2_ZAGER_TAPES,

        /// <summary>
        /// poi_scans
        /// </summary>
        ACH_EP2_POI,

        /// <summary>
        /// desks
        /// </summary>
        ACH_EP2_COLLECTIBLES,

        /// <summary>
        /// workstation_monitors 
        /// </summary>
        ACH_EP2_CAMERAS,

        /// <summary>
        /// all_achievements
        /// </summary>
        ACH_EP2_COMPLETE,

        /// <summary>
        /// zager_tapes
        /// </summary>                    
        ACH_EP3_ZAGER_TAPES,

        /// <summary>
        /// poi_scans
        /// </summary>
        ACH_EP3_POI,

        /// <summary>
        /// desks
        /// </summary>
        ACH_EP3_COLLECTIBLES,

        /// <summary>
        /// workstation_monitors 
        /// </summary>
        ACH_EP3_CAMERAS,

        /// <summary>
        /// all_achievements
        /// </summary>
        ACH_EP3_COMPLETE,

        /// <summary>
        /// zager_tapes
        /// </summary>                    
        ACH_EP4_ZAGER_TAPES,

        /// <summary>
        /// poi_scans
        /// </summary>
        ACH_EP4_POI,

        /// <summary>
        /// desks
        /// </summary>
        ACH_EP4_COLLECTIBLES,

        /// <summary>
        /// workstation_monitors 
        /// </summary>
        ACH_EP4_CAMERAS,

        /// <summary>
        /// all_achievements
        /// </summary>
        ACH_EP4_COMPLETE,

        /// <summary>
        /// zager_tapes
        /// </summary>                    
        ACH_EP5_ZAGER_TAPES,

        /// <summary>
        /// poi_scans
        /// </summary>
        ACH_EP5_POI,

        /// <summary>
        /// desks
        /// </summary>
        ACH_EP5_COLLECTIBLES,

        /// <summary>
        /// workstation_monitors 
        /// </summary>
        ACH_EP5_CAMERAS,

        /// <summary>
        /// all_achievements
        /// </summary>
        ACH_EP5_COMPLETE,

        /// <summary>
        /// Cross chapter achievement
        /// </summary>                    
        ACH_GLOBAL_ZAGER_TAPES,

        /// <summary>
        /// poi_scans across all episodes
        /// </summary>
        ACH_GLOBAL_POI,

        /// <summary>
        /// desks across all episodes
        /// </summary>
        ACH_GLOBAL_COLLECTIBLES,

        /// <summary>
        /// workstation_monitors across all episodes
        /// </summary>
        ACH_GLOBAL_CAMERAS,

        /// <summary>
        /// I see you
        /// </summary>
        PSN_ACH_EP1_I_SEE_YOU,

        /// <summary>
        /// Librarian VIEW
        /// </summary>
        PSN_ACH_EP2_LIBRARIAN_VIEW,

        /// <summary>
        /// Librarian HIDE
        /// </summary>
        PSN_ACH_EP2_LIBRARIAN_HIDE,

        /// <summary>
        /// TV + Petri OR Botanei 
        /// </summary>
        PSN_ACH_EP4_TV_PETRI,

        /// <summary>
        /// Miriel choice 
        /// </summary>
        PSN_ACH_EP5_MIRIELLE_CHOICE,

        /// <summary>
        /// Zager choice 
        /// </summary>
        PSN_ACH_EP5_ZAGER_CHOICE,
    }

    /// <summary>
    /// filename label used when saving this data file
    /// </summary>
    public const string FILENAME_LABEL = "Stats";

    /// <summary>
    /// filename format for the stats save file
    /// </summary> 
    private const string FILENAME_FORMAT = "{0}_Stats.{1}";

    /// <summary>
    /// Current total number of episodes
    /// </summary>
    public const int TotalEpisodes = 5;

    /// <summary>
    /// Tape stops are compared against this as a fraction of playback. Because it is zero, any stop
    /// with a non-negative percent adds the tape to CompletedTapeNames, so a tape stopped at 0.1
    /// still counts toward the tapes achievement.
    /// </summary>
    public const float minimumPercentToCompletelyPlayTapeForAchievment = 0f;
    /// <summary>
    /// Stops below this fraction also count as a skip, independently of the achievement check. A
    /// stop at 0.5 therefore both marks the tape completed and increments TapesSkipped, while a
    /// stop at 0.9 only marks it completed.
    /// </summary>
    public const float minimumPercentToCompletelyPlayTapeForStat = 0.8f;

    /// <summary>
    /// References one element of episodeStats rather than a separate copy, so changes made through
    /// CurrentEpisode land in the array that gets serialized.
    /// </summary>
    private EpisodeStats _currentEpisode;
    /// <summary>
    /// Analytics messages waiting to be sent; PreSerialize drains and clears this list on each
    /// save, so queued messages go out together with the save.
    /// </summary>
    private List<GameAnalyticsEvent.EventMessage> queuedGameAnalyticsMessages;

    /// <summary>
    /// The five per-episode records, index 0 for episode 1 through index 4 for episode 5, sized by
    /// TotalEpisodes. This is the field marked for UnitySerializer.
    /// </summary>
    [SerializeThis]
    private EpisodeStats[] episodeStats;

    /// <summary>
    /// The order matters: the array has to exist before SetCurrentEpisode can pick element 0,
    /// otherwise its bounds check fails and the current episode stays null.
    /// </summary>
    public StatTracker()
    {
        AllocateEpisodeStats();
        SetCurrentEpisode(1);

        queuedGameAnalyticsMessages = new List<GameAnalyticsEvent.EventMessage>();
    }

    /// <summary>
    /// Never returns null. If the current reference is missing, it first rebuilds all five episode
    /// records and selects episode 1, which replaces episodeStats and discards any counts already
    /// held there.
    /// </summary>
    public EpisodeStats CurrentEpisode
    {
        get
        {
            // HACK - if this is ever null, something probably went really wrong, let's reset both episode arrays
            if (_currentEpisode == null)
            {
                AllocateEpisodeStats();
                SetCurrentEpisode(1);
            }

            // HACK - if this is still null, something is super wrong, let's allocate everything and default to episode 1
            if (_currentEpisode == null)
            {
                // Fallback used when the rebuild above still leaves no current episode. This
                // instance is detached from episodeStats, so its counts are not saved. Index 0
                // gives it the episode 1 totals.
                _currentEpisode = new EpisodeStats(0);
            }

            return _currentEpisode;
        }
    }

    /// <summary>
    /// Creates fresh records with zero counts and the totals for their index. Any existing array is
    /// replaced, not merged.
    /// </summary>
    private void AllocateEpisodeStats()
    {
        episodeStats = new EpisodeStats[TotalEpisodes];

        for (int eix = 0; eix < episodeStats.Length; ++eix)
        {
            episodeStats[eix] = new EpisodeStats(eix);
        }
    }

    /// <summary>
    /// Takes a 1-based episode number. Values outside 1 to the array length, or a null array, are
    /// ignored silently and the previous current episode stays selected; for example, passing 0 or
    /// 6 changes nothing.
    /// </summary>
    public void SetCurrentEpisode(int episodeNumber)
    {
        if (episodeStats != null && episodeNumber >= 1 && episodeNumber <= episodeStats.Length)
        {
            int episodeIndex = episodeNumber - 1;

            _currentEpisode = episodeStats[episodeIndex];
        }
    }

    /// <summary>
    /// Takes a 0-based index, unlike SetCurrentEpisode, and returns null for an index outside 0 to
    /// 4 or when the array is missing.
    /// </summary>
    public EpisodeStats GetEpisodeStats(int episodeIndex)
    {
        if (episodeStats != null && episodeIndex >= 0 && episodeIndex <= (episodeStats.Length - 1))
        {
            return episodeStats[episodeIndex];
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// A chapter that doesn't map to indices 0 to 4 returns null here, rather than falling back to
    /// the first episode.
    /// </summary>
    public EpisodeStats GetEpisodeStats(EChapter chapter)
    {
        int chapterIndex = 0;
        // The helper resolves Global to the current chapter first, so Global returns the stats of
        // whatever chapter is in progress.
        if (GetChapterIndexOnChapter(chapter, out chapterIndex))
        {
            return GetEpisodeStats(chapterIndex);
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Gives every episode equal weight whether or not it has been played. With episode completions
    /// 1.0, 0.5 and three zeros, the result is 1.5 / 5 = 0.3.
    /// </summary>
    public float GameCompletion()
    {
        if (episodeStats != null && episodeStats.Length > 0)
        {
            float completion = 0.0f;
            for (int i = 0; i < episodeStats.Length; ++i)
            {
                completion += episodeStats[i].EpisodeCompletion();
            }

            return completion / episodeStats.Length;
        }
        return 0f;
    }

    #region SERIALIZATION

    /// <summary>
    /// Runs at the start of each save, so the cached stealth counters are zeroed and sent before
    /// the tracker is serialized. Only the current episode's cached counts are submitted.
    /// </summary>
    private void PreSerialize()
    {
        // ensure cached stats are submitted
        CurrentEpisode.SubmitCachedStats();

        // Each queued message is sent by its GameAnalyticsString, in the order it was queued.
        for (int mix = 0; mix < queuedGameAnalyticsMessages.Count; ++mix)
        {
            GameAnalyticsEvent.EventMessage eventMessage = queuedGameAnalyticsMessages[mix];
            AnalyticsManager.NewEvent(eventMessage.GameAnalyticsString);
        }
        // Clearing after the loop keeps a message from being sent again on the next save.
        queuedGameAnalyticsMessages.Clear();
    }

    /// <summary>
    /// Expects episodeStats to be filled. It re-reads the hard-coded totals into each loaded
    /// record, so a change to those constants applies to old saves too, then re-evaluates
    /// achievements from the loaded counts.
    /// </summary>
    public void PostDeserialize()
    {
        for (int eix = 0; eix < episodeStats.Length; ++eix)
        {
            episodeStats[eix].InitializeEpisodeData();

            // do not update GooglePlayGames achievments if we are on PS4 
            if (BuildPlatformUtil.GetPlatform() != BuildPlatform.PS4)
            {
                // Achievements already at 100 percent are sent to the bridge again here; on PS4
                // this step is skipped completely.
                episodeStats[eix].UpdateAllAchievementStatus();
            }

            // we don't want to re save data for the post deserialize
            // we will rely on the user doing specific things to save game data
        }

    }

    #endregion SERIALIZATION


    /// <summary>
    /// Sums Playtime over all five episodes, including episodes that have never been played, whose
    /// playtime stays at zero.
    /// </summary>
    public double GetTotalGameTime()
    {
        double playtime = 0.0;

        for (int eix = 0; eix < episodeStats.Length; ++eix)
        {
            playtime += episodeStats[eix].Playtime;
        }

        return playtime;
    }

    /// <summary>
    /// Null or invalid messages are dropped here, so the flush in PreSerialize only sees valid
    /// ones.
    /// </summary>
    public void QueueGameAnalyticsEventMessage(EventMessage gameAnalyticsMessage)
    {
        if (gameAnalyticsMessage != null && gameAnalyticsMessage.IsValid)
        {
            queuedGameAnalyticsMessages.Add(gameAnalyticsMessage);
        }
    }

    /// <summary>
    /// Returns true while current is within maximum, and false once it goes above it. Callers clamp
    /// the counter back to maximum on false; with TapesFound 6 and a maximum of 5, this returns
    /// false and the caller sets TapesFound back to 5.
    /// </summary>
    public static bool GenericEpisodeLimitsErrorCheckAndHandler(int current, int maximum, string categoryLabel)
    {
        if (current > maximum)
        {
            return false;
        }
        else
        {
            return true;
        }
    }

    /// <summary>
    /// The bridge receives the enum's integer value, so inserting or reordering members of
    /// AchievementNames changes which identifier is sent for every later member.
    /// </summary>
    public static void UnlockAchievement(AchievementNames achievement, float percentComplete = 100.0f)
    {
        // these achievements are not unlocked through this path
        if (achievement == AchievementNames.PSN_ACH_EP1_I_SEE_YOU ||
            achievement == AchievementNames.PSN_ACH_EP2_LIBRARIAN_HIDE ||
            achievement == AchievementNames.PSN_ACH_EP2_LIBRARIAN_VIEW ||
            achievement == AchievementNames.PSN_ACH_EP5_MIRIELLE_CHOICE ||
            achievement == AchievementNames.PSN_ACH_EP5_ZAGER_CHOICE)
        {
            return;
        }

        // Partial progress does nothing. A call with 96 percent returns without touching the
        // bridge, and repeated calls at 100 percent each reach the bridge again.
        if (percentComplete >= 100.0f)
        {
            // PSN_ACH_EP4_TV_PETRI is not in the exclusion list above, so it reaches this call
            // whenever its percentage is 100 or more.
            GooglePlayGamesBridge.UnlockAchievement((int)achievement, true);
        }
    }

    /// <summary>
    /// Chapters other than CH1 to CH5, including Global, have no leaderboard, so nothing is posted
    /// for them.
    /// </summary>
    public static void PostSpeedRunLeaderboardEntry(ProgressionDatabase.EChapter chapter, long playTime)
    {
        GooglePlayGamesIDsList.LeaderboardNames leaderboard;
        if (GetChapterLeaderboard_SpeedRun(chapter, out leaderboard))
        {
            GooglePlayGamesBridge.SubmitScore(leaderboard, playTime);
        }
    }

    /// <summary>
    /// The chapter lookups all follow the same pattern: CH1 to CH5 map to the matching episode
    /// identifier and return true; any other chapter returns false with a placeholder that callers
    /// must ignore.
    /// </summary>
    public static bool GetChapterAchievement_ZagerTapes(EChapter chapter, out AchievementNames achievement)
    {
        switch (chapter)
        {
            case EChapter.CH1:
                achievement = AchievementNames.ACH_EP1_ZAGER_TAPES;
                return true;
            case EChapter.CH2:
                achievement = AchievementNames.ACH_EP2_ZAGER_TAPES;
                return true;
            case EChapter.CH3:
                achievement = AchievementNames.ACH_EP3_ZAGER_TAPES;
                return true;
            case EChapter.CH4:
                achievement = AchievementNames.ACH_EP4_ZAGER_TAPES;
                return true;
            case EChapter.CH5:
                achievement = AchievementNames.ACH_EP5_ZAGER_TAPES;
                return true;
        }

        // Placeholder only: the out parameter must be assigned, and callers check the false return
        // before using it.
        achievement = AchievementNames.ACH_EP1_COMPLETE;
        return false;
    }

    /// <summary>
    /// Maps a chapter to its POI-scan achievement; used by UpdateAchievementStatus_POIFound.
    /// </summary>
    public static bool GetChapterAchievement_ScannablePOI(EChapter chapter, out AchievementNames achievement)
    {
        switch (chapter)
        {
            case EChapter.CH1:
                achievement = AchievementNames.ACH_EP1_POI;
                return true;
            case EChapter.CH2:
                achievement = AchievementNames.ACH_EP2_POI;
                return true;
            case EChapter.CH3:
                achievement = AchievementNames.ACH_EP3_POI;
                return true;
            case EChapter.CH4:
                achievement = AchievementNames.ACH_EP4_POI;
                return true;
            case EChapter.CH5:
                achievement = AchievementNames.ACH_EP5_POI;
                return true;
        }

        achievement = AchievementNames.ACH_EP1_COMPLETE;
        return false;
    }

    /// <summary>
    /// Maps a chapter to its collectibles achievement, which tracks books and games together.
    /// </summary>
    public static bool GetChapterAchievement_BooksAndGames(EChapter chapter, out AchievementNames achievement)
    {
        switch (chapter)
        {
            case EChapter.CH1:
                achievement = AchievementNames.ACH_EP1_COLLECTIBLES;
                return true;
            case EChapter.CH2:
                achievement = AchievementNames.ACH_EP2_COLLECTIBLES;
                return true;
            case EChapter.CH3:
                achievement = AchievementNames.ACH_EP3_COLLECTIBLES;
                return true;
            case EChapter.CH4:
                achievement = AchievementNames.ACH_EP4_COLLECTIBLES;
                return true;
            case EChapter.CH5:
                achievement = AchievementNames.ACH_EP5_COLLECTIBLES;
                return true;
        }

        achievement = AchievementNames.ACH_EP1_COMPLETE;
        return false;
    }

    /// <summary>
    /// Maps a chapter to its camera achievement, driven by CamerasViewed against totalCameras.
    /// </summary>
    public static bool GetChapterAchievement_LookedIntoEveryRoom(EChapter chapter, out AchievementNames achievement)
    {
        switch (chapter)
        {
            case EChapter.CH1:
                achievement = AchievementNames.ACH_EP1_CAMERAS;
                return true;
            case EChapter.CH2:
                achievement = AchievementNames.ACH_EP2_CAMERAS;
                return true;
            case EChapter.CH3:
                achievement = AchievementNames.ACH_EP3_CAMERAS;
                return true;
            case EChapter.CH4:
                achievement = AchievementNames.ACH_EP4_CAMERAS;
                return true;
            case EChapter.CH5:
                achievement = AchievementNames.ACH_EP5_CAMERAS;
                return true;
        }
        achievement = AchievementNames.ACH_EP1_COMPLETE;
        return false;
    }

    /// <summary>
    /// Maps a chapter to its completion achievement.
    /// </summary>
    public static bool GetChapterAchievement_ChapterCompleted(EChapter chapter, out AchievementNames achievement)
    {
        switch (chapter)
        {
            case EChapter.CH1:
                achievement = AchievementNames.ACH_EP1_COMPLETE;
                return true;
            case EChapter.CH2:
                achievement = AchievementNames.ACH_EP2_COMPLETE;
                return true;
            case EChapter.CH3:
                achievement = AchievementNames.ACH_EP3_COMPLETE;
                return true;
            case EChapter.CH4:
                achievement = AchievementNames.ACH_EP4_COMPLETE;
                return true;
            case EChapter.CH5:
                achievement = AchievementNames.ACH_EP5_COMPLETE;
                return true;
        }
        achievement = AchievementNames.ACH_EP1_COMPLETE;
        return false;
    }

    /// <summary>
    /// Same mapping pattern as the achievement lookups, but to the leaderboard that
    /// PostSpeedRunLeaderboardEntry submits to.
    /// </summary>
    public static bool GetChapterLeaderboard_SpeedRun(EChapter chapter, out GooglePlayGamesIDsList.LeaderboardNames leaderboard)
    {
        switch (chapter)
        {
            case EChapter.CH1:
                leaderboard = GooglePlayGamesIDsList.LeaderboardNames.CH1_SPEEDRUN;
                return true;
            case EChapter.CH2:
                leaderboard = GooglePlayGamesIDsList.LeaderboardNames.CH2_SPEEDRUN;
                return true;
            case EChapter.CH3:
                leaderboard = GooglePlayGamesIDsList.LeaderboardNames.CH3_SPEEDRUN;
                return true;
            case EChapter.CH4:
                leaderboard = GooglePlayGamesIDsList.LeaderboardNames.CH4_SPEEDRUN;
                return true;
            case EChapter.CH5:
                leaderboard = GooglePlayGamesIDsList.LeaderboardNames.CH5_SPEEDRUN;
                return true;
        }
        // Placeholder for the out parameter; a false return means no leaderboard applies.
        leaderboard = GooglePlayGamesIDsList.LeaderboardNames.CH1_SPEEDRUN;
        return false;
    }

    #region IN-GAME BINDINGS
    /// <summary>
    /// Credits the episode the item belongs to, which for collectibles can differ from the chapter
    /// being played. Items whose chapter maps to no episode are ignored.
    /// </summary>
    public void OnItemAddedToInventory(string itemName, BaseItemInstance item)
    {
        int chapterIndex;
        EChapter eChapter = GetChapterAssociatedWithItem(item);
        if (GetChapterIndexOnChapter(eChapter, out chapterIndex))
        {
            GetEpisodeStats(chapterIndex).OnItemAddedToInventory(itemName, item);
        }
    }

    public void HandleNewCameraViewed()
    {
        int chapterIndex;
        // Cameras are credited to the progression manager's owner chapter rather than to
        // CurrentEpisode.
        if (GetChapterIndexOnChapter(GlobalSingletonWrapper<ProgressionMgr>.Instance.GetOwnerChapter(), out chapterIndex))
        {
            GetEpisodeStats(chapterIndex).HandleNewCameraViewed();
        }
    }

    /// <summary>
    /// Uses the episode stored on the data point itself, so a scan is credited to that point's
    /// episode.
    /// </summary>
    public void OnPOIScanned(EnvironmentDataPoint environmentDataPoint)
    {
        int chapterIndex;
        if (GetChapterIndexOnChapter(environmentDataPoint.episode, out chapterIndex))
        {
            GetEpisodeStats(chapterIndex).OnPOIScanned(environmentDataPoint.dataType);
        }
    }

    public void OnTapePlayed(CollectibleItem audioTape)
    {
        int chapterIndex;
        if (GetChapterIndexOnChapter(audioTape.AssociatedChapter, out chapterIndex))
        {
            // Unlike the other counters, TapesPlayed has no upper limit and triggers no
            // achievement check.
            GetEpisodeStats(chapterIndex).TapesPlayed++;
        }
    }

    /// <summary>
    /// The chapter is passed in by the caller instead of being read from the tape.
    /// </summary>
    public void OnTapeStopped(ProgressionDatabase.EChapter chapter, string tapeName, float percent)
    {
        int chapterIndex;
        if (GetChapterIndexOnChapter(chapter, out chapterIndex))
        {
            GetEpisodeStats(chapterIndex).OnTapeStopped(tapeName, percent);
        }
    }
    #endregion IN-GAME BINDINGS


    #region SAVE_LOAD_BINDINGS

    #region HELPER_FUNCTIONS

    /// <summary>
    /// Get the Chapter Index from the chapter for arrays
    /// </summary>
    /// <param name="chapter"> The chapter to get the index from</param>
    /// <param name="chapterIndex"> a reference to the stored index out value </param>
    /// <returns> returns true if the chapter was valid. False if we defaulted out</returns>
    private static bool GetChapterIndexOnChapter(EChapter chapter, out int chapterIndex)
    {
        // Global is replaced by the progression manager's current chapter, so it counts as
        // whichever chapter is active.
        if (chapter == EChapter.Global)
        {
            chapter = GlobalSingletonWrapper<ProgressionMgr>.Instance.CurrentChapter;
        }

        // Chapter values 1 to 5 become array indices 0 to 4; for example, a chapter value of 3
        // gives index 2.
        chapterIndex = (int)chapter - 1;

        // Out-of-range results still return index 0 so the out value can be used as an index, but
        // callers are expected to check the returned flag.
        bool valid = (chapterIndex >= 0) && (chapterIndex < TotalEpisodes);
        if (!valid)
        {
            chapterIndex = 0;
        }

        return valid;
    }

    /// <summary>
    /// Gets a Chapter Index mapping to the EChapter
    /// </summary>
    private static EChapter GetChapterOnChapterIndex(int chapterIndex)
    {
        // Inverse of GetChapterIndexOnChapter: index 0 becomes chapter value 1. Results below zero
        // or above CH5 are replaced with Global.
        EChapter chapter = (EChapter)( chapterIndex + 1 );
        if (chapter < 0 || chapter > EChapter.CH5)
        {
            chapter = EChapter.Global;
        }

        return chapter;
    }

    /// <summary>
    /// Only collectible items carry their own chapter; every other item type is credited to the
    /// chapter currently in progress.
    /// </summary>
    public static EChapter GetChapterAssociatedWithItem(BaseItemInstance item)
    {
        EChapter chapter;
        if (item.BaseItem.ItemType == EItemType.Collectible)
        {
            chapter = (item as CollectibleItem).AssociatedChapter;
        }
        else
        {
            chapter = GlobalSingletonWrapper<ProgressionMgr>.Instance.CurrentChapter;
        }

        return chapter;
    }

    public static string GetCurrentSaveFilePath()
    {
        // A slot label L gives the file name L_Stats.save, placed under the save root directory.
        string fileName = string.Format(FILENAME_FORMAT, GlobalSingletonWrapper<SaveLoadMgr>.Instance.GetCurrentUserSlotLabel(), "save");
        string filePath = Path.Combine(SaveLoadUtils.SaveRootDir, fileName);
        return filePath;
    }

    /// <summary>
    /// Same naming as the overload above, but the label comes from an explicit slot instead of the
    /// active one.
    /// </summary>
    public static string GetCurrentSaveFilePath(uint slot)
    {
        string fileName = string.Format(FILENAME_FORMAT, SaveLoadMgr.GetUserSlotLabel(slot), "save");
        string filePath = Path.Combine(SaveLoadUtils.SaveRootDir, fileName);
        return filePath;
    }
    #endregion HELPER_FUNCTIONS

    #region COMMON_SERIALIZATION

    /// <summary>
    /// Save to file for the currently selected user save slot
    /// </summary>
    public void Save(ES2Writer writer)
    {
        // The path is computed even when a writer is given; in that case Save_Internal ignores it
        // and writes a tag instead.
        string filePath = GetCurrentSaveFilePath();
        Save_Internal(filePath, writer);
    }

    /// <summary>
    /// Save file for the given user save slot
    /// </summary> 
    public void Save(uint userSlotIndex, ES2Writer writer)
    {
        string filePath = GetCurrentSaveFilePath(userSlotIndex);
        Save_Internal(filePath, writer);
    }

    /// <summary> 
    /// Base save routine, used by both options above
    /// </summary> 
    private void Save_Internal(string filePath, ES2Writer writer)
    {
        // Must come before serialization so the saved data already has zeroed cached stealth
        // counters and the queued analytics have been sent.
        PreSerialize();

        // Serializes the entire tracker to bytes and wraps them in Base64, so what is stored is a
        // string.
        string storedString = Convert.ToBase64String(UnitySerializer.Serialize(this));

        // With a writer the data goes under the "STAT_TRACKER" tag of the writer's container;
        // without one it goes to this tracker's own file.
        if (writer != null)
        {
            writer.Write(storedString, "STAT_TRACKER");
        }
        else
        {
            ES2.Save(storedString, filePath);
        }
    }

    /// <summary>
    /// For Debug Convenience - write the raw saved data as a string
    /// </summary>
    public static void Save_RawDataString_Debug(string rawDataString, ES2Writer writer)
    {
        // Stores the string as given, with no pre-serialize flush and no encoding; the string must
        // already be Base64 in the Save_Internal format for Load to read it.
        if (writer != null)
        {
            writer.Write(rawDataString, "STAT_TRACKER");
        }
        else
        {
            ES2.Save(rawDataString, GetCurrentSaveFilePath());
        }
    }

    /// <summary>
    /// For Debug Convenience - write the raw saved data bytes
    /// </summary>
    public static void Save_RawData_Debug(byte[] rawData)
    {
        // Writes the bytes unchanged to the active slot's path; unlike the other save paths there
        // is no writer variant.
        ES2.SaveRaw(rawData, GetCurrentSaveFilePath());
    }

    /// <summary>
    /// Loads a file from the currently selected user save slot
    /// </summary>
    public static StatTracker Load(ES2Reader reader)
    {
        // Reads the active slot's file, or the tag of a given reader.
        string filePath = GetCurrentSaveFilePath();
        return Load_Internal(filePath, reader);
    }

    /// <summary>
    /// Loads a file from a user save slot, and is not dependant on the current
    /// </summary>
    public static StatTracker Load(uint userSlotIndex, ES2Reader reader)
    {
        string filePath = GetCurrentSaveFilePath(userSlotIndex);
        return Load_Internal(filePath, reader);
    }

    /// <summary>
    /// Base load routine, used by both options above
    /// </summary>
    private static StatTracker Load_Internal(string filePath, ES2Reader reader)
    {
        // Mirrors Save_Internal: with a reader the "STAT_TRACKER" tag is read and filePath is not
        // used.
        string resumableString = string.Empty;
        if (reader != null)
        {
            resumableString = reader.Read<string>("STAT_TRACKER");
        }
        else
        {
            resumableString = ES2.Load<string>(filePath);
        }

        // A malformed string makes Convert.FromBase64String throw, and nothing here catches it, so
        // the exception reaches the caller.
        byte[] resumableData = Convert.FromBase64String(resumableString);
        return (StatTracker)UnitySerializer.Deserialize(resumableData);
    }

    /// <summary>
    /// Returns the stored Base64 string without decoding it, or an empty string when
    /// HasStoredSaveData reports nothing stored.
    /// </summary>
    public static string Load_RawDataString_Debug(ES2Reader reader)
    {
        string rawString;
        if (HasStoredSaveData(reader))
        {
            if (reader != null)
            {
                rawString = reader.Read<string>("STAT_TRACKER");
            }
            else
            {
                rawString = ES2.Load<string>(GetCurrentSaveFilePath());
            }
        }
        else
        {
            rawString = string.Empty;
        }
        return rawString;
    }

    /// <summary>
    /// With a writer, only the tag is removed and the slot's file is left alone; without one, the
    /// file is deleted if it exists.
    /// </summary>
    public static void Delete(uint userSlotIndex, ES2Writer writer)
    {
        string filePath = GetCurrentSaveFilePath(userSlotIndex);
        if (writer != null)
        {
            writer.Delete("STAT_TRACKER");
        }
        else
        {
            if (ES2.Exists(filePath))
            {
                ES2.Delete(filePath);
            }
        }
    }

    /// <summary>
    /// Works only on standalone files, copying their bytes unchanged. An existing destination is
    /// deleted first and then replaced by the source's content.
    /// </summary>
    public static void Copy(uint srcSlot, uint dstSlot)
    {
        string fromFilePath = GetCurrentSaveFilePath(srcSlot);
        string toFilePath = GetCurrentSaveFilePath(dstSlot);

        // remove destination if it exists
        if (ES2.Exists(toFilePath))
        {
            ES2.Delete(toFilePath);
        }

        // copy the source to the target file
        ES2.SaveRaw(ES2.LoadRaw(fromFilePath), toFilePath);
    }

    /// <summary>
    /// With a reader this checks for the tag in the reader's data; otherwise it checks that the
    /// active slot's file exists.
    /// </summary>
    public static bool HasStoredSaveData(ES2Reader reader)
    {
        if (reader != null)
        {
            return reader.TagExists("STAT_TRACKER");
        }
        else
        {
            return ES2.Exists(GetCurrentSaveFilePath());
        }
    }

    /// <summary>
    /// When a reader is given, the slot index is not used; the answer depends only on the reader's
    /// tag.
    /// </summary>
    public static bool HasStoredSaveData(uint userSlotIndex, ES2Reader reader)
    {
        if (reader != null)
        {
            return reader.TagExists("STAT_TRACKER");
        }
        else
        {
            return ES2.Exists(GetCurrentSaveFilePath(userSlotIndex));
        }
    }
    #endregion COMMON_SERIALIZATION

    #region SERIALIZATION_MIGRATION

    /// <summary>
    /// Does nothing and returns false when the slot has no PlayerPrefs data to migrate. The old
    /// data is removed only after a successful conversion and only when deleteSourceSaveData is
    /// set.
    /// </summary>
    public static bool AttemptToConvert_V1_to_V2(uint userSlotIndex, bool deleteSourceSaveData)
    {
        if (StatTrackerSerializer_PlayerPrefs.HasResumableSaveData(userSlotIndex))
        {
            bool successfulConversion = Convert_V1_to_V2(userSlotIndex);
            if (successfulConversion && deleteSourceSaveData)
            {
                StatTrackerSerializer_PlayerPrefs.Delete(userSlotIndex);
            }
            return successfulConversion;
        }

        return false;
    }
    /// <summary>
    /// Returns false if the PlayerPrefs data cannot be loaded into a tracker. Otherwise the tracker
    /// is written through the save manager's writer for that slot.
    /// </summary>
    private static bool Convert_V1_to_V2(uint userSlotIndex)
    {
        StatTracker statTracker = StatTrackerSerializer_PlayerPrefs.Load(userSlotIndex);
        if (statTracker != null)
        {
            // ProcessSaveWriter is called inside the using block, before the writer is disposed.
            // Saving through Save also runs PreSerialize, which sends any cached or queued
            // analytics from the migrated tracker.
            using (ES2Writer es2Writer = GlobalSingletonWrapper<SaveLoadMgr>.Instance.GetSaveWriter())
            {
                statTracker.Save(userSlotIndex, es2Writer);
                GlobalSingletonWrapper<SaveLoadMgr>.Instance.ProcessSaveWriter(es2Writer);
            }

            return true;
        }

        return false;
    }
    #endregion SERIALIZATION_MIGRATION

    public static void UpdateLastSaveGameTimeStamp(uint userSlotIndex)
    {
        // uint.MaxValue means the active slot; any other value is taken as an explicit slot index.
        string filePath = userSlotIndex == uint.MaxValue ? GetCurrentSaveFilePath() : GetCurrentSaveFilePath(userSlotIndex);

        SaveLoadUtils.UpdateSaveFileTimestamp(filePath);
    }
    #endregion SAVE_LOAD_BINDINGS

    //--------------- Nested Classes --------------------------
    #region Nested Classes

    /// <summary>
    /// This class keeps track of the stats of a single episode
    /// </summary>
    public class EpisodeStats
    {
        /// <summary>
        /// Various values that store how many of each thing exist in the level.
        /// Total camera types. If you add or remove any Monitor types, update this number
        /// </summary>
        public float totalCameras = 0;
        /// <summary>
        /// The total fields are the denominators for completion and achievement percentages, and
        /// the caps that the counters are clamped to. They are float so the divisions give
        /// fractions.
        /// </summary>
        public float totalTapes = 0;
        public float totalBooks = 0;
        public float totalGames = 0;
        public float totalTVs = 0;
        public float totalPetris = 0;

        // Total POIs
        public float totalGeneralPOI = 0;
        public float totalNews = 0;
        public float totalEMail = 0;
        public float totalVoicemail = 0;
        public float totalPosters = 0;
        public float totalDevCommentary = 0;

        /// <summary>
        /// 0-based position in the owning array; EpisodeNumber adds 1 for display and analytics
        /// labels.
        /// </summary>
        public int EpisodeIndex;
        public int EpisodeNumber
        {
            get { return EpisodeIndex + 1; }
        }

        /// <summary>
        /// Derived from EpisodeIndex in InitializeEpisodeData, and used to pick this episode's
        /// achievements.
        /// </summary>
        private EChapter chapter;
        
        /// <summary>
        /// Counts distinct tape names, so playing the same tape to completion twice counts once.
        /// </summary>
        public int CompletedTapes
        {
            get { return CompletedTapeNames != null ? CompletedTapeNames.Count : 0; }
        }

        #region TapeFields

        /// <summary>
        /// How much currency was added?
        /// </summary>
        public int CurrencyAdded;

        /// <summary>
        /// How much currency was spent?
        /// </summary>
        public int CurrencySpent;

        /// <summary>
        /// How many audio files have you listened to?
        /// </summary>
        public int TapesPlayed;

        /// <summary>
        /// How many audio files have you skipped? 
        /// </summary>
        public int TapesSkipped;

        /// <summary>
        /// List of tapes that have been played to completion
        /// </summary>
        public List<string> CompletedTapeNames;
        #endregion TapeFields

        #region ItemFields

        /// <summary>
        /// How many tapes have you found?
        /// </summary>
        public int TapesFound = 0;

        /// <summary>
        /// How many games have you found?
        /// </summary>
        public int GamesFound;

        /// <summary>
        /// How many books have you found?
        /// </summary>
        public int BooksFound;
        #endregion ItemFields

        #region CombatFields

        /// <summary>
        /// Number of guards incapacitated
        /// </summary>
        public int GuardsIncapacitated;

        /// <summary>
        /// Number of guards Kim has gotten away from
        /// </summary>
        public int EscapedCount;

        /// <summary>
        /// Number of guards Kim has confined
        /// </summary>
        public int ConfinedCount;

        /// <summary>
        /// How many times was Kim captured? 
        /// </summary>
        public int CapturedCount;

        /// <summary>
        /// How many times has kim used pepper spray!? 
        /// </summary>
        public int PepperUsed;

        /// <summary>
        /// How many times has kim used tasers!? 
        /// </summary>
        public int TasersUsed;

        /// <summary>
        /// How many times has kim distracted with a GPS tx2 core!? 
        /// </summary>
        public int DistractionsUsed;
        #endregion CombatFields

        #region CallFields
        /// <summary>
        /// How many calls did you skip? 
        /// </summary>
        public int CallsSkipped;
        #endregion CallFields

        #region StealthFields
        /// <summary>
        /// How many times did Kim hide? 
        /// </summary>
        public int LockersUsed;

        /// <summary>
        /// How many times did Kim hide? 
        /// </summary>
        public int PlantsUsed;
        
        /// <summary>
        /// How many times did Kim hide? 
        /// </summary>
        public int AlcovesUsed;
        #endregion StealthFields

        #region CachedStealthFields

        /// <summary>
        /// Cached stealth stats, submitted and reset when the stats are saved
        /// </summary>
        public int CachedLockersUsed;
        /// <summary>
        /// Like CachedLockersUsed, this counts uses since the last save and is reset to zero when
        /// SubmitCachedStats sends it.
        /// </summary>
        public int CachedPlantsUsed;
        public int CachedAlcovesUsed;

        #endregion CachedStealthFields
        #region POIFields
        /// <summary>
        /// How many computers did we examine?
        /// </summary>
        public int ComputersScanned;

        /// <summary>
        /// Did you read the newspaper?
        /// </summary>
        public int NewspaperRead;

        /// <summary>
        /// Did you listen to a Voicemail transcription?
        /// </summary>
        public int VoicemailHeard;

        /// <summary>
        /// Did you scan a poster?
        /// </summary>
        public int PostersViewed;

        /// <summary>
        /// Did you gather a general piece of data? Would capture anything not numbered above.
        /// </summary>
        public int GeneralPOIScanned;
        #endregion POIFields

        #region GeneralFields

        /// <summary>
        /// Dev Commentary collected 
        /// </summary>
        public int DevCommentaryHeard;

        /// <summary>
        /// TVs watched 
        /// </summary>
        public int TVsWatched;
        
        /// <summary>
        /// Petri Decoded 
        /// </summary>
        public int PetriDishDecoded;

        /// <summary>
        /// Amount of time the player has played this episode
        /// </summary>
        public double Playtime = 0.0;

        public int GuardsIncapacitatedDirty;
        public int GuardsIncapacitatedPerfect;

        public int PassportsScanned;
        /// <summary>
        /// Raised by HandleNewCameraViewed, capped at totalCameras, and used both for the camera
        /// achievement and for a third of EpisodeCompletion.
        /// </summary>
        public int CamerasViewed;
        public int MetalDetectorsTripped;
        public int EvilCamerasTripped;
        public int DoorsHacked;

        public int AbilitiesUnlocked;

        #endregion GeneralFields

        /// <summary>
        /// Leaves CompletedTapeNames null and the totals at zero until InitializeEpisodeData runs;
        /// CompletedTapes guards that null case.
        /// </summary>
        private EpisodeStats()
        {

        }

        public EpisodeStats(int episodeIndex)
        {
            EpisodeIndex = episodeIndex;
            CompletedTapeNames = new List<string>();
            // Has to run after EpisodeIndex is set, because both the totals and the chapter are
            // chosen by index.
            InitializeEpisodeData();
        }

        public void InitializeEpisodeData()
        {
            // Index 0 maps to the first chapter value, which picks the achievements that this
            // episode's updates will unlock.
            chapter = GetChapterOnChapterIndex(EpisodeIndex);

            if (EpisodeIndex == 0)
            {
                // EP1
                totalCameras = 127.0f;
                // Episode 1 totals give 5 + 10 + 15 + 0 + 0 = 30 collectibles and 34 + 5 + 12 + 7
                // + 11 = 69 POI for the completion sums. An index outside 0 to 4 matches no branch
                // and keeps the totals it had.
                totalTapes = 5.0f;
                totalBooks = 10.0f;
                totalGames = 15.0f;
                totalTVs = 0.0f;
                totalPetris = 0.0f;
                totalGeneralPOI = 34.0f;
                totalNews = 5.0f;
                totalEMail = 12.0f;
                totalVoicemail = 7.0f;
                totalPosters = 11.0f;
                totalDevCommentary = 20.0f;
            }
            else if (EpisodeIndex == 1)
            {
                // EP2
                totalCameras = 113.0f;
                totalTapes = 5.0f;
                totalBooks = 10.0f;
                totalGames = 8.0f;
                totalTVs = 0.0f;
                totalPetris = 0.0f;
                totalGeneralPOI = 30.0f;
                totalNews = 5.0f;
                totalEMail = 5.0f;
                totalVoicemail = 0.0f;
                totalPosters = 5.0f;
                totalDevCommentary = 20.0f;
            }
            else if (EpisodeIndex == 2)
            {
                // EP3
                totalCameras = 157.0f;
                totalTapes = 5.0f;
                totalBooks = 10.0f;
                totalGames = 19.0f;
                totalTVs = 0.0f;
                totalPetris = 0.0f;
                totalGeneralPOI = 30.0f;
                totalNews = 3.0f;
                totalEMail = 3.0f;
                totalVoicemail = 7.0f;
                totalPosters = 7.0f;
                totalDevCommentary = 20.0f;
            }
            else if (EpisodeIndex == 3)
            {
                // EP4
                totalCameras = 98.0f;
                totalTapes = 5.0f;
                totalBooks = 10.0f;
                totalGames = 0.0f;
                // Episode 4 is the only one with nonzero TV and petri totals, 7 + 5 = 12. The
                // other episodes therefore clamp TVsWatched and PetriDishDecoded to 0.
                totalTVs = 7.0f;
                totalPetris = 5.0f;
                totalGeneralPOI = 24.0f;
                totalNews = 0.0f;
                totalEMail = 0.0f;
                totalVoicemail = 0.0f;
                totalPosters = 0.0f;
                totalDevCommentary = 20.0f;

            }
            else if (EpisodeIndex == 4)
            {
                // EP5
                totalCameras = 193.0f;
                // Episode 5 has three tapes, so three distinct completed tapes give its tapes
                // achievement 100 percent.
                totalTapes = 3.0f;
                totalBooks = 10.0f;
                totalGames = 12.0f;
                totalTVs = 0.0f;
                totalPetris = 0.0f;
                totalGeneralPOI = 16.0f;
                totalNews = 0.0f;
                totalEMail = 3.0f;
                totalVoicemail = 0.0f;
                totalPosters = 8.0f;
                totalDevCommentary = 20.0f;
            }
        }

        /// <summary>
        /// Recomputes every achievement from the stored counts; each unlocks only if its percentage
        /// has already reached 100.
        /// </summary>
        public void UpdateAllAchievementStatus()
        {
            UpdateAchievementStatus_BooksGamesFound();
            UpdateAchievementStatus_CamerasViewed();
            UpdateAchievementStatus_POIFound();
            UpdateAchievementStatus_ZagerTapesPlayed();
            UpdateAchievementStatus_TVAndPetri();
        }

        /// <summary>
        /// Counts distinct completed tapes rather than TapesFound, so a tape that has been picked
        /// up but not played yet adds nothing to completion.
        /// </summary>
        public int CollectiblesFound()
        {
            return CompletedTapes +
                BooksFound +
                GamesFound +
                TVsWatched +
                PetriDishDecoded;
        }

        /// <summary>
        /// DevCommentaryHeard is left out, matching TotalPOI, which leaves out totalDevCommentary.
        /// </summary>
        public int POIScanned()
        {
            return ComputersScanned +
               NewspaperRead +
               VoicemailHeard +
               PostersViewed +
                GeneralPOIScanned;
        }

        public float TotalCollectibles()
        {
            return totalTapes +
                totalBooks +
                totalGames +
                totalTVs +
                totalPetris;
        }

        public float TotalPOI()
        {
            return totalGeneralPOI +
                totalNews +
                totalEMail +
                totalVoicemail +
                totalPosters;
        }

        /// <summary>
        /// Averages three equally weighted fractions. In episode 1, viewing all 127 cameras, 15 of
        /// 30 collectibles and no POI gives (1 + 0.5 + 0) / 3 = 0.5.
        /// </summary>
        public float EpisodeCompletion()
        {
            float cameraPercent = GetFraction(CamerasViewed, totalCameras);
            float collectablePercent = GetFraction(CollectiblesFound(), TotalCollectibles());
            float poiPercent = GetFraction(POIScanned(), TotalPOI());

            float amountFromAll = cameraPercent + collectablePercent + poiPercent;
            // Each fraction is at most 1 because the counters are capped, and the clamp keeps the
            // result between 0 and 1 anyway.
            float percentComplete = Mathf.Clamp01(amountFromAll / 3.0f);
            return percentComplete;
        }

        /// <summary>
        /// A zero total yields 0 instead of dividing by zero, so a category an episode lacks never
        /// raises its completion.
        /// </summary>
        private static float GetFraction(float collected, float total)
        {
            float percent = total > 0 ? collected / total : 0f;
            return percent;
        }

        public void SubmitEpisodeStats()
        {
            // Labels read like "Design:EP3:Collect_TapesFound", using the 1-based episode number.
            string designLabel = "Design:EP" + EpisodeNumber + ":";

            // Design
            AnalyticsManager.NewEvent(designLabel + "Completed:" + InGameOptions.Instance.DifficultySetting);
            AnalyticsManager.NewEvent(designLabel + "Currency_Added", CurrencyAdded);
            AnalyticsManager.NewEvent(designLabel + "Currency_Spent", CurrencySpent);
            AnalyticsManager.NewEvent(designLabel + "Collect_TapesPlayed", TapesPlayed);
            AnalyticsManager.NewEvent(designLabel + "Collect_TapesSkipped", TapesSkipped);

            // Reads the list directly, so it needs CompletedTapeNames to be non-null.
            AnalyticsManager.NewEvent(designLabel + "Collect_TapesCompleted", CompletedTapeNames.Count);

            AnalyticsManager.NewEvent(designLabel + "Collect_TapesFound", TapesFound);
            AnalyticsManager.NewEvent(designLabel + "Collect_GamesFound", GamesFound);
            AnalyticsManager.NewEvent(designLabel + "Collect_BooksFound", BooksFound);

            AnalyticsManager.NewEvent(designLabel + "Combat_GuardsIncapacitated", GuardsIncapacitated);
            AnalyticsManager.NewEvent(designLabel + "Combat_EscapedCount", EscapedCount);
            AnalyticsManager.NewEvent(designLabel + "Combat_ConfinedCount", ConfinedCount);
            AnalyticsManager.NewEvent(designLabel + "Combat_CapturedCount", CapturedCount);
            AnalyticsManager.NewEvent(designLabel + "Combat_PepperUsed", PepperUsed);
            AnalyticsManager.NewEvent(designLabel + "Combat_TasersUsed", TasersUsed);
            AnalyticsManager.NewEvent(designLabel + "Voyeur_DistractionsUsed", DistractionsUsed);

            AnalyticsManager.NewEvent(designLabel + "Collect_CallsSkipped", CallsSkipped);

            AnalyticsManager.NewEvent(designLabel + "Collect_LockersUsed", LockersUsed);
            AnalyticsManager.NewEvent(designLabel + "Collect_PlantsUsed", PlantsUsed);
            AnalyticsManager.NewEvent(designLabel + "Collect_AlcovesUsed", AlcovesUsed);

            AnalyticsManager.NewEvent(designLabel + "POI_ComputersScanned", ComputersScanned);
            AnalyticsManager.NewEvent(designLabel + "POI_NewspaperRead", NewspaperRead);
            AnalyticsManager.NewEvent(designLabel + "POI_VoicemailHeard", VoicemailHeard);
            AnalyticsManager.NewEvent(designLabel + "POI_PostersViewed", PostersViewed);
            AnalyticsManager.NewEvent(designLabel + "POI_GeneralPOIScanned", GeneralPOIScanned);
             
            AnalyticsManager.NewEvent(designLabel + "General_Playtime", (float)Playtime);
            AnalyticsManager.NewEvent(designLabel + "General_PercentComplete", EpisodeCompletion());
        }

        /// <summary>
        /// Sends only counters above zero and resets each to zero once sent, so every hide is
        /// reported once across saves.
        /// </summary>
        public void SubmitCachedStats()
        {
            if (CachedLockersUsed > 0)
            {
                AnalyticsManager.NewEvent("Design:Stealth_LockersUsed", CachedLockersUsed);
                CachedLockersUsed = 0;
            }

            if (CachedPlantsUsed > 0)
            {
                AnalyticsManager.NewEvent("Design:Stealth_PlantsUsed", CachedPlantsUsed);
                CachedPlantsUsed = 0;
            }

            if (CachedAlcovesUsed > 0)
            {
                AnalyticsManager.NewEvent("Design:Stealth_AlcovesUsed", CachedAlcovesUsed);
                CachedAlcovesUsed = 0;
            }
        }

        /// <summary>
        /// Records when the item in the user’s possession changes. (BaseItem)
        /// </summary>
        public void OnItemAddedToInventory(string itemName, BaseItemInstance itemInstance)
        {
            // The label grows with the item category, for example "Design:Collect:ItemFound:Tape:"
            // followed by the item name; items in no category still send the base label plus name.
            string analyticsLabel = "Design:Collect:ItemFound:";
            // The filters are tried in order, tapes before games before books, so an item matching
            // several is counted only in the first category.
            if (CommonItemFilters.GetZagerTapeItems(itemInstance))
            {
                TapesFound++;
                analyticsLabel += "Tape:";

                // Clamps TapesFound to this episode's tape total; in episode 5, a fourth tape
                // found leaves the count at 3.
                int maxNumber = (int)totalTapes;
                // error check
                if (GenericEpisodeLimitsErrorCheckAndHandler(TapesFound, maxNumber, "Tapes"))
                {
                    // no error;
                }
                else
                {
                    TapesFound = maxNumber;
                }
                // Achievement handled on Tape Finished, not on audible.
            }
            else if (CommonItemFilters.GetBannedGameItems(itemInstance))
            {
                GamesFound++;
                analyticsLabel += "Game:";

                int maxNumber = (int)totalGames;
                // error check
                if (GenericEpisodeLimitsErrorCheckAndHandler(GamesFound, maxNumber, "Games"))
                {
                    // no error;
                }
                else
                {
                    GamesFound = maxNumber;
                }

                // Games and books share one achievement, so finding either re-checks the combined
                // percentage.
                UpdateAchievementStatus_BooksGamesFound();
            }
            else if (CommonItemFilters.GetBannedBookItems(itemInstance))
            {
                BooksFound++;
                analyticsLabel += "Book:";

                int maxNumber = (int)totalBooks;
                if (GenericEpisodeLimitsErrorCheckAndHandler(BooksFound, maxNumber, "Books"))
                {
                    // no error;
                }
                else
                {
                    BooksFound = maxNumber;
                }
                UpdateAchievementStatus_BooksGamesFound();
            }
            else if (itemInstance.BaseItem.ID == "Taser_a_01")
            {
                // Taser and pepper spray only change the analytics label; no counter is kept for
                // picking them up.
                analyticsLabel += "Taser:";
            } 
            else if (itemInstance.BaseItem.ID == "PepperSpray")
            {
                analyticsLabel += "Pepper:";
            } 

            // Sent for every item added, whatever its category.
            AnalyticsManager.NewEvent(analyticsLabel + itemName);
        }

        /// <summary>
        /// Records when a hiding spot is used. (Locker, Plant, Alcove)
        /// </summary>
        public void OnUseHidingSpot(AnimHashes.AnimationType animationPOI)
        {
            // Each hide raises the lifetime counter and the cached counter that goes to analytics
            // at the next save. Animation types other than these three are ignored.
            if (animationPOI == AnimHashes.AnimationType.Hiding_Locker)
            {
                LockersUsed++;

                CachedLockersUsed++;
            }
            else if (animationPOI == AnimHashes.AnimationType.Plant)
            {
                PlantsUsed++;

                CachedPlantsUsed++;
            }
            else if (animationPOI == AnimHashes.AnimationType.Alcove)
            {
                AlcovesUsed++;

                CachedAlcovesUsed++;
            }
        }

        /// <summary>
        /// Only the blind and tase effects are counted; other effect types change nothing.
        /// </summary>
        public void OnUseWeapon(CombatEffect.EffectType effectType)
        {
            if (effectType == CombatEffect.EffectType.Blind)
            {
                PepperUsed++;
            }
            else if (effectType == CombatEffect.EffectType.Tase)
            {
                TasersUsed++;
            }
        }

        public void OnPOIScanned(EnvironmentDataPoint.DataType _dataType)
        {
            // These six data types count as computer scans, but they are capped by totalEMail. In
            // episode 4, where totalEMail is 0, ComputersScanned is clamped back to 0 after each
            // one.
            if (_dataType == EnvironmentDataPoint.DataType.Email ||
                            _dataType == EnvironmentDataPoint.DataType.ImageMonitor ||
                            _dataType == EnvironmentDataPoint.DataType.TSAMonitor ||
                            _dataType == EnvironmentDataPoint.DataType.EvilCamMonitor ||
                            _dataType == EnvironmentDataPoint.DataType.PassportMonitor ||
                            _dataType == EnvironmentDataPoint.DataType.HoustonData)
            {
                ComputersScanned++;

                int maxNumber = (int)totalEMail;
                // error check
                if (GenericEpisodeLimitsErrorCheckAndHandler(ComputersScanned, maxNumber, "Emails"))
                {
                    // no error;
                }
                else
                {
                    ComputersScanned = maxNumber;
                }
            }
            else if (_dataType == EnvironmentDataPoint.DataType.Newspaper ||
                            _dataType == EnvironmentDataPoint.DataType.Newspaper2 ||
                            _dataType == EnvironmentDataPoint.DataType.Newspaper3 ||
                            _dataType == EnvironmentDataPoint.DataType.Newspaper4 ||
                            _dataType == EnvironmentDataPoint.DataType.Newspaper5 ||
                            _dataType == EnvironmentDataPoint.DataType.Newspaper6 ||
                            _dataType == EnvironmentDataPoint.DataType.Newspaper7 ||
                            _dataType == EnvironmentDataPoint.DataType.Newspaper8 ||
                            _dataType == EnvironmentDataPoint.DataType.Newspaper9 ||
                            _dataType == EnvironmentDataPoint.DataType.Newspaper10 ||
                            _dataType == EnvironmentDataPoint.DataType.Newspaper11 ||
                            _dataType == EnvironmentDataPoint.DataType.Newspaper12 ||
                            _dataType == EnvironmentDataPoint.DataType.Newspaper13)
            {
                // Any of the numbered newspaper types counts as one newspaper read, capped at
                // totalNews.
                NewspaperRead++;

                int maxNumber = (int)totalNews;
                // error check
                if (GenericEpisodeLimitsErrorCheckAndHandler(NewspaperRead, maxNumber, "Newspapers"))
                {
                    // no error;
                }
                else
                {
                    NewspaperRead = maxNumber;
                }
            }
            else if (_dataType == EnvironmentDataPoint.DataType.Voice)
            {
                VoicemailHeard++;

                int maxNumber = (int)totalVoicemail;
                // error check
                if (GenericEpisodeLimitsErrorCheckAndHandler(VoicemailHeard, maxNumber, "Voicemail"))
                {
                    // no error;
                }
                else
                {
                    VoicemailHeard = maxNumber;
                }
            }
            else if (_dataType == EnvironmentDataPoint.DataType.TutPoster)
            {
                PostersViewed++;

                int maxNumber = (int)totalPosters;
                // error check
                if (GenericEpisodeLimitsErrorCheckAndHandler(PostersViewed, maxNumber, "Posters"))
                {
                    // no error;
                }
                else
                {
                    PostersViewed = maxNumber;
                }
            }
            else if (_dataType == EnvironmentDataPoint.DataType.DevCommentary)
            {
                // Dev commentary has its own counter and cap, but it is part of neither POIScanned
                // nor TotalPOI, so it affects neither completion nor the POI achievement.
                DevCommentaryHeard++;

                int maxNumber = (int)totalDevCommentary;
                // error check
                if (GenericEpisodeLimitsErrorCheckAndHandler(DevCommentaryHeard, maxNumber, "Dev Commentaries"))
                {
                    // no error;
                }
                else
                {
                    DevCommentaryHeard = maxNumber;
                }
            }
            else
            {
                // Every data type not listed above falls through to the general POI count.
                GeneralPOIScanned++;

                int maxNumber = (int)totalGeneralPOI;
                // error check
                if (GenericEpisodeLimitsErrorCheckAndHandler(GeneralPOIScanned, maxNumber, "General POI"))
                {
                    // no error;
                }
                else
                {
                    GeneralPOIScanned = maxNumber;
                }
            }

            // Runs after every scan, including dev commentary, which leaves the percentage
            // unchanged.
            UpdateAchievementStatus_POIFound();
        }

        /// <summary>
        /// The completion check and the skip check are independent, so a single stop can do both.
        /// </summary>
        public void OnTapeStopped(string tapeName, float percent)
        {
            // tapes count as completed once they reach the achievement percentage
            if (percent >= minimumPercentToCompletelyPlayTapeForAchievment)
            {
                // Duplicate names are ignored, so replaying a tape cannot raise CompletedTapes or
                // re-trigger the check.
                if (!CompletedTapeNames.Contains(tapeName))
                {
                    CompletedTapeNames.Add(tapeName);
                    UpdateAchievementStatus_ZagerTapesPlayed();
                }
            }

            // tapes only report skips if they are below the stat percentage
            if (percent < minimumPercentToCompletelyPlayTapeForStat)
            {
                // Counted on every qualifying stop, including repeat stops of the same tape.
                TapesSkipped++;
            }
        }

        /// <summary>
        /// Outside episode 4 totalPetris is 0, so the count is clamped straight back to 0.
        /// </summary>
        public void OnPetriDishDecoded()
        {
            PetriDishDecoded++;
            int maxNumber = (int)totalPetris;
            // error check
            if (GenericEpisodeLimitsErrorCheckAndHandler(PetriDishDecoded, maxNumber, "Encoding Samples Resequenced"))
            {
                // no error;
            }
            else
            {
                PetriDishDecoded = maxNumber;
            }
            UpdateAchievementStatus_TVAndPetri();

        }
        
        /// <summary>
        /// Counts a TV only when both singletons exist, the event ID is valid and it hasn't been
        /// triggered yet. Otherwise the call does nothing.
        /// </summary>
        public void OnTVViewed(string eventID)
        {
            if (ProgressionDatabase.Instance != null &&
                ProgressionDatabase.Instance.ValidateEventID(eventID))
            {
                if (GlobalSingletonWrapper<ProgressionMgr>.Instance != null)
                {
                    // avoid duplicate TVs from being counted
                    bool hasEventIDTriggered = GlobalSingletonWrapper<ProgressionMgr>.Instance.HasEventIDTriggered(eventID);
                    if (!hasEventIDTriggered)
                    {
                        TVsWatched++;

                        // Counted first, then checked against totalTVs. Only a view that stays
                        // within the limit marks the event as triggered.
                        int maxNumber = (int)totalTVs;
                        // error check
                        if (GenericEpisodeLimitsErrorCheckAndHandler(TVsWatched, maxNumber, "TVs Viewed"))
                        {
                            // no error;
                            // save the event as triggered
                            GlobalSingletonWrapper<ProgressionMgr>.Instance.SetEventIDToTriggered(eventID);
                        }
                        else
                        {
                            // When the cap is hit, the event is not marked as triggered, so the
                            // same ID can pass the duplicate check again later and be clamped
                            // again.
                            TVsWatched = maxNumber;
                        }
                        UpdateAchievementStatus_TVAndPetri();
                    }
                }
            }
        }

        private void UpdateAchievementStatus_BooksGamesFound()
        {
            // The int sum is multiplied by 100.0f, so the division is done in float. In episode 1,
            // 10 books and 15 games of 25 give 100 and unlock.
            float percentComplete = 100.0f * (BooksFound + GamesFound) / (totalBooks + totalGames);
            AchievementNames achievement;
            if (GetChapterAchievement_BooksAndGames(chapter, out achievement))
            {
                UnlockAchievement(achievement, percentComplete);
            }
        }

        private void UpdateAchievementStatus_TVAndPetri()
        {
            // Computed for whichever episode calls it. Outside episode 4 both counts and totals
            // are 0, so 0 / 0 gives NaN, which fails the 100 percent test and unlocks nothing.
            float percentComplete = 100.0f * (TVsWatched + PetriDishDecoded) / (totalTVs + totalPetris);
            UnlockAchievement(AchievementNames.PSN_ACH_EP4_TV_PETRI, percentComplete);
        }

        private void UpdateAchievementStatus_POIFound()
        {
            // Capped counters keep this at or below 100. Episode 1 needs all 69 POI counted to
            // unlock.
            float percentComplete = 100.0f * POIScanned() / (TotalPOI());
            AchievementNames achievement;
            if (GetChapterAchievement_ScannablePOI(chapter, out achievement))
            {
                UnlockAchievement(achievement, percentComplete);
            }
        }

        public void UpdateAchievementStatus_ZagerTapesPlayed()
        {
            // Uses distinct completed tapes; in episodes 1 to 4, five completed tapes reach 100
            // percent.
            float percentComplete = 100.0f * CompletedTapes / totalTapes;
            AchievementNames achievement;
            if (GetChapterAchievement_ZagerTapes(chapter, out achievement))
            {
                UnlockAchievement(achievement, percentComplete);
            }
        }



        public void HandleNewCameraViewed()
        {
            // Each call counts one more camera, with the cap at totalCameras as its only limit.
            CamerasViewed++;

            int maxNumber = (int)totalCameras;
            // error check
            if (GenericEpisodeLimitsErrorCheckAndHandler(CamerasViewed, maxNumber, "Cameras"))
            {
                // no error;
            }
            else
            {
                CamerasViewed = maxNumber;
            }

            UpdateAchievementStatus_CamerasViewed();
        }

        private void UpdateAchievementStatus_CamerasViewed()
        {
            // Episode 1 needs 127 cameras for 100 percent; 126 gives about 99.2 and does not
            // unlock.
            float percentComplete = 100.0f * CamerasViewed / totalCameras;
            AchievementNames achievement;
            if (GetChapterAchievement_LookedIntoEveryRoom(chapter, out achievement))
            {
                UnlockAchievement(achievement, percentComplete);
            }
        }

    }

    #endregion Nested Classes
}
