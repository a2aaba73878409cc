/*
 * Holds the player's progression state as a global singleton: the current chapter, the set of
 * triggered progression event IDs, spawn data for the next player placement, inventories,
 * currency, costume, play time and a stat tracker. Init creates the dependent databases and
 * SaveLoadMgr when absent, builds empty state, and subscribes to spawn-link and
 * blueprint-completion events, which OnDestroy unsubscribes. Event IDs are checked against
 * ProgressionDatabase before being added or removed, and OnEventSatisfied fires only when an ID is
 * newly added. Spawn-link encounters, cached positions and scene transitions write the spawn data,
 * and SpawnPlayer consumes it. FlushActiveData calls ResetProgressionData and ResetStatTrackerData
 * together to return to a fresh game.
 */
using UnityEngine;
using System.Collections.Generic;

public class ProgressionMgr : GlobalSingletonWrapper<ProgressionMgr>
{
    /// <summary>
    /// SetCurrentChapter sets this value and also passes it to the stat tracker as an episode
    /// number. GetOwnerChapter prefers the scene's chapter over this value.
    /// </summary>
    ProgressionDatabase.EChapter		_currentChapter;
    /// <summary>
    /// Null means no saved spawn, so SpawnPlayer falls back to the current spawn link. Each
    /// spawn-related method replaces this object rather than editing it.
    /// </summary>
    PlayerSpawnSaveData					_currentPlayerSpawnSaveData;
    /// <summary>
    /// Maps each triggered ID string to its database entry. Presence of the key alone means the ID
    /// is triggered.
    /// </summary>
    Dictionary<string, ProgressionEventID> _eventIDsTriggered;
    StatTracker _statTracker;
    MasterInventory _playerInventory;
    MasterInventory _hiddenInventory;
    ItemDistributionTracker _itemDistributionTracker;
    Currency _playerCurrency;
    CostumeWearer _costumeWearer;
    string hiddenCostumeId;
    /// <summary>
    /// Accumulates Time.deltaTime, so it follows the game's time scale, while the stat tracker's
    /// episode playtime uses the real-time delta.
    /// </summary>
    double _scaledGamePlayTime = 0f;
    BlueprintConfig    _blueprintConfig;
    string _currentCoverImage = null;

    /// <summary>
    /// SetEventIDToTriggered raises this only when an ID is newly added. Removals and toggles that
    /// turn an ID off do not raise it.
    /// </summary>
    public delegate void EventSatistifiedHandler(string eventID);
    public event EventSatistifiedHandler OnEventSatisfied;

    public ProgressionDatabase.EChapter CurrentChapter
    {
        get { return _currentChapter; }
    }

    public PlayerSpawnSaveData CurrentPlayerSpawnSaveData
    {
        get { return _currentPlayerSpawnSaveData; }
    }

    public void RestorePlayerSpawnSaveDataFromSave(PlayerSpawnSaveData playerSpawnSaveData)
    {
        _currentPlayerSpawnSaveData = playerSpawnSaveData;
    }

    public Dictionary<string, ProgressionEventID> EventIDsTriggered
    {
        get { return _eventIDsTriggered; }
    }

    /// <summary>
    /// Static accessor that reads the tracker from the singleton instance, so the instance must
    /// already exist.
    /// </summary>
    public static StatTracker StatTracker
    {
        get { return GlobalSingletonWrapper<ProgressionMgr>.Instance._statTracker; }
    }

    public MasterInventory PlayerInventory
    {
        get { return _playerInventory; }
        set { _playerInventory = value; }
    }
    
    public MasterInventory HiddenPlayerInventory
    {
        get { return _hiddenInventory; }
        set { _hiddenInventory = value; }
    }

    public ItemDistributionTracker ItemDistributionTracker
    {
        get { return _itemDistributionTracker; }
        set { _itemDistributionTracker = value; }
    }

    public Currency PlayerCurrency
    {
        get { return _playerCurrency; }
    }

    public CostumeWearer CostumeWearer
    {
        get { return _costumeWearer; }
    }

    public string HiddenCostumeId
    {
        get { return hiddenCostumeId; }
        set { hiddenCostumeId = value; }
    }
    
    public double ScaledGamePlayTime
    {
        get { return _scaledGamePlayTime; }
        // Negative, zero and NaN values are stored as 0. For example, -2.5 becomes 0 while 37.25
        // is kept.
        set { _scaledGamePlayTime = (value > 0d && !double.IsNaN(value)) ? value : 0d; }
    }

    public BlueprintConfig BlueprintConfig
    {
        get { return _blueprintConfig; }
        set { _blueprintConfig = value; }
    }

    public string CurrentCoverImage
    {
        get { return _currentCoverImage; }
        set { _currentCoverImage = value; }
    }

    protected override string GetInstantiatedObjectName() { return "Progression Manager"; }

    /// <summary>
    /// Creates ProgressionDatabase and ItemDatabase only when no instance exists, but calls
    /// AbilityManager.CreateInstance every time. The costume starts at CostumeDatabase.Default, the
    /// same value ResetProgressionData restores.
    /// </summary>
    protected override void Init()
    {
        if (ProgressionDatabase.Instance == null)
        {
            ProgressionDatabase.CreateInstance();
        }
        AbilityManager.CreateInstance();
        if (ItemDatabase.Instance == null)
        {
            ItemDatabase.CreateInstance();
        }

        _eventIDsTriggered = new Dictionary<string, ProgressionEventID>();
        _itemDistributionTracker = new ItemDistributionTracker();
        _statTracker = new StatTracker();
        _costumeWearer = new CostumeWearer();
        _costumeWearer.CurrentCostume = CostumeDatabase.Default;
        _currentPlayerSpawnSaveData = null;
        // OnDestroy removes this subscription and the LevelCompleted one below, so the two lists
        // stay paired.
        PlayerSpawnLink.OnNewPlayerSpawnLinkEncountered += OnNewPlayerSpawnLinkEncountered;

        if (GlobalSingletonWrapper<SaveLoadMgr>.Instance == null)
        {
            GlobalSingletonWrapper<SaveLoadMgr>.CreateInstance();
        }

        _playerInventory = new MasterInventory(null, null);
        _hiddenInventory = new MasterInventory(null, null);
        _playerCurrency = new Currency();
        Tortavel.Blueprint3DS.Engine.LevelCompleted += OnBlueprintPrintingComplete;
    }

    /// <summary>
    /// Play time advances only while a player Actor or PlayerProxy exists and the pause menu is not
    /// paused.
    /// </summary>
    void Update()
    {
        if (Actor.GetPlayer() != null || PlayerProxy.GetPlayer() != null)
        {
            if (!UIPCPauseMenu.Paused)
            {
                UpdatePlayTime();
            }
        }
    }
    /// <summary>
    /// The tracker receives the chapter cast to int as its episode number. This step is skipped
    /// when no tracker is set.
    /// </summary>
    public void SetCurrentChapter(ProgressionDatabase.EChapter eChapter)
    {
        _currentChapter = eChapter;
        if (_statTracker != null)
        {
            _statTracker.SetCurrentEpisode((int)CurrentChapter);
        }
    }

    protected override void OnDestroy()
    {
        PlayerSpawnLink.OnNewPlayerSpawnLinkEncountered -= OnNewPlayerSpawnLinkEncountered;
        Tortavel.Blueprint3DS.Engine.LevelCompleted -= OnBlueprintPrintingComplete;

        if (_blueprintConfig != null)
        {
            // Destroys the config's whole GameObject, not just the component, and then clears the
            // reference.
            Destroy(_blueprintConfig.gameObject);
        }
        _blueprintConfig = null;
        base.OnDestroy();
    }

    /// <summary>
    /// Restores a new-game state: chapter Global, no triggered IDs, no spawn data, reset currency,
    /// empty inventories and distribution tracker, default costume, no cover image and zero play
    /// time. The stat tracker, hidden costume ID and blueprint config are left untouched. Init must
    /// have created these fields first.
    /// </summary>
    public void ResetProgressionData()
    {
        _currentChapter = ProgressionDatabase.EChapter.Global;
        ResetTriggeredEventIDs();
        _currentPlayerSpawnSaveData = null;
        _playerCurrency.Reset();
        _playerInventory.ClearInventory();
		_hiddenInventory.ClearInventory();
        _itemDistributionTracker.Clear();
        _costumeWearer.CurrentCostume = CostumeDatabase.Default;
        _currentCoverImage = null;
        _scaledGamePlayTime = 0d;
    }
    /// <summary>
    /// Replaces the tracker with a fresh one, which the static StatTracker accessor then returns.
    /// </summary>
    public void ResetStatTrackerData()
    {
        _statTracker = null;
        _statTracker = new StatTracker();
    }
    /// <summary>
    /// With saved data, a spawn-link ID takes precedence over a stored position. A stored
    /// orientation is applied last, so it overrides the link's rotation. Without saved data, the
    /// player goes to the current spawn link.
    /// </summary>
    public void SpawnPlayer()
    {
        if (_currentPlayerSpawnSaveData != null)
        {
            Actor player = Actor.GetPlayer();
            if (_currentPlayerSpawnSaveData.UsePlayerSpawnLinkID)
            {
                PositionPlayerAtCurrentSpawnLink();
            }
            else if (_currentPlayerSpawnSaveData.UsePosition)
            {
                player.transform.position = _currentPlayerSpawnSaveData.Position;
            }

            if (_currentPlayerSpawnSaveData.UseOrientation)
            {
                player.transform.rotation = _currentPlayerSpawnSaveData.Orientation;
            }
        }
        else
        {
            PositionPlayerAtCurrentSpawnLink();
        }
    }

    /// <summary>
    /// Does nothing when there is no current link or no player. Otherwise it moves the player to
    /// the link's spawn position and rotation, then switches to the link's initial camera when both
    /// that camera and BioCamManager exist.
    /// </summary>
    void PositionPlayerAtCurrentSpawnLink()
    {
        PlayerSpawnLink playerSpawnLink = PlayerSpawnLink.GetCurrentPlayerSpawnLink();
        if (playerSpawnLink != null)
        {
            Actor player = Actor.GetPlayer();
            if (player != null)
            {
                player.transform.position = playerSpawnLink.GetSpawnPosition();
                player.transform.rotation = playerSpawnLink.transform.rotation;
                BioCam initialCam = playerSpawnLink.GetInitialCamera();
                if (initialCam != null)
                {
                    if (BioCamManager.Instance != null)
                    {
                        BioCamManager.Instance.SwitchToInitialCamera(initialCam, playerSpawnLink.AutoFrameHope);
                    }
                }
            }
        }
    }

    /// <summary>
    /// A scene link wins over a checkpoint save when both flags are set. A link with neither flag
    /// leaves the existing spawn data unchanged. The checkpoint case stores the player's current
    /// rotation, so it needs a player Actor.
    /// </summary>
    void OnNewPlayerSpawnLinkEncountered(PlayerSpawnLink playerSpawnLink)
    {
        PlayerSpawnSaveData saveData = null;
        if (playerSpawnLink.IsSceneLink)
        {
            saveData = new PlayerSpawnSaveData();
            saveData.PrepForSceneTransition(playerSpawnLink.LinkID, string.Empty);
        }
        else if (playerSpawnLink.IsCheckpointSave)
        {
            saveData = new PlayerSpawnSaveData();
            saveData.PrepForCheckpointSave(playerSpawnLink.LinkID, Actor.GetPlayer().transform.rotation);
        }

        if (saveData != null)
        {
            _currentPlayerSpawnSaveData = saveData;
        }
    }

    /// <summary>
    /// Returns false and leaves the spawn data unchanged when there is no player. Otherwise it
    /// stores the player's transform as a code-triggered checkpoint.
    /// </summary>
    public bool CachePlayerPosition()
    {
        bool wasCached = false;

        Actor player = Actor.GetPlayer();
        if (player != null)
        {
            PlayerSpawnSaveData saveData = new PlayerSpawnSaveData();
            saveData.PrepForCodeTriggeredCheckpointSave(player.transform);
            _currentPlayerSpawnSaveData = saveData;
            wasCached = true;
        }

        return wasCached;
    }

    /// <summary>
    /// A null or empty link ID is ignored, and any existing spawn data is kept.
    /// </summary>
    public void PrepForSceneTransitionSpawn(string playerSpawnLinkID, string optionalNextSceneToLoad = "")
    {
        if (!string.IsNullOrEmpty(playerSpawnLinkID))
        {
            PlayerSpawnSaveData saveData = new PlayerSpawnSaveData();
            saveData.PrepForSceneTransition(playerSpawnLinkID, optionalNextSceneToLoad);
            _currentPlayerSpawnSaveData = saveData;
        }
    }

    public bool HasEventIDTriggered(string eventID) { ProgressionEventID dummy; return HasEventIDTriggered(eventID, out dummy); }
    /// <summary>
    /// Returns false with a null out value for an empty ID or for one the database does not know.
    /// Otherwise the out value is the database entry even when the ID is not yet triggered, and
    /// SetEventIDToTriggered stores that entry.
    /// </summary>
    public bool HasEventIDTriggered(string eventID, out ProgressionEventID progressionEventID)
    {
        bool alreadyTriggered = false;
        if (!string.IsNullOrEmpty(eventID))
        {
            progressionEventID = ProgressionDatabase.Instance.GetEventID(eventID);
            if (progressionEventID != null)
            {
                alreadyTriggered = _eventIDsTriggered.ContainsKey(eventID);
            }
            else
            {
                alreadyTriggered = false;
                progressionEventID = null;
            }
        }
        else
        {
            alreadyTriggered = false;
            progressionEventID = null;
        }
        return alreadyTriggered;
    }

    /// <summary>
    /// Adds an ID only if it passes ValidateEventID and is not already present. A repeat returns
    /// false without raising OnEventSatisfied, so callers can set IDs repeatedly.
    /// </summary>
    public bool SetEventIDToTriggered(string eventID)
    {
        bool wasSet = false;
        if (ProgressionDatabase.Instance.ValidateEventID(eventID))
        {
            ProgressionEventID progEventID;
            bool result = HasEventIDTriggered(eventID, out progEventID);
            if (!result)
            {
                _eventIDsTriggered.Add(eventID, progEventID);
                if (OnEventSatisfied != null)
                {
                    OnEventSatisfied(eventID);
                }
                wasSet = true;
            }
        }
        return wasSet;
    }

    /// <summary>
    /// Returns the state before the call: true if the ID was already triggered, false if this call
    /// attempted to set it. The result of the set attempt itself is discarded.
    /// </summary>
    public bool CheckAndSetIDToTriggered(string eventID)
    {
        bool wasSet = HasEventIDTriggered(eventID);
        if (!wasSet)
        {
            SetEventIDToTriggered(eventID);
        }
        return wasSet;
    }

    /// <summary>
    /// Raises no event on removal. Returns false for an invalid ID or one that is not currently
    /// triggered.
    /// </summary>
    public bool UnsetEventIDFromTriggered(string eventID)
    {
        bool wasUnset = false;
        if (ProgressionDatabase.Instance.ValidateEventID(eventID))
        {
            if (HasEventIDTriggered(eventID))
            {
                _eventIDsTriggered.Remove(eventID);
                wasUnset = true;
            }
        }
        return wasUnset;
    }

    /// <summary>
    /// Returns whether the chosen set or unset succeeded. An invalid ID returns false and changes
    /// nothing.
    /// </summary>
    public bool ToggleEventID(string eventID)
    {
        bool result = false;
        if (ProgressionDatabase.Instance.ValidateEventID(eventID))
        {
            if (HasEventIDTriggered(eventID))
            {
                result = UnsetEventIDFromTriggered(eventID);
            }
            else
            {
                result = SetEventIDToTriggered(eventID);
            }
        }
        return result;
    }

    public void ResetTriggeredEventIDs()
    {
        _eventIDsTriggered.Clear();
    }

    /// <summary>
    /// Expects the stat tracker and its current episode to exist.
    /// </summary>
    public void UpdatePlayTime()
    {
        _scaledGamePlayTime += Time.deltaTime;
        _statTracker.CurrentEpisode.Playtime += TimeManager.RealtimeDeltaTime;
    }

    /// <summary>
    /// Blocks when no player Actor exists or when the player was partially disabled for a vignette,
    /// so it allows serialization only with a present, fully enabled player.
    /// </summary>
    static public bool ShouldBlockSerialization()
    {
        bool shouldBlock;
        Actor player = Actor.GetPlayer();
        if (player != null)
        {
            shouldBlock = player.WasPartiallyDisabledForVignette() ? true : false;
        }
        else
        {
            shouldBlock = true;
        }
        return shouldBlock;
    }

    public void SerializeStatData(ES2Writer writer)
    {
        if (_statTracker != null)
        {
            _statTracker.Save(writer);
        }
    }

    /// <summary>
    /// Replaces the instance's tracker. The tracker is loaded and post-processed when the reader
    /// holds stat data; otherwise a fresh tracker is created.
    /// </summary>
    public void DeserializeStatData(ES2Reader reader)
    {
        if (StatTracker.HasStoredSaveData(reader))
        {
            _statTracker = StatTracker.Load(reader);
            _statTracker.PostDeserialize();
        }
        else
        {
            _statTracker = new StatTracker();
        }
    }
    /// <summary>
    /// Reads one slot through SaveLoadMgr's reader without touching the instance's tracker. Returns
    /// null when the slot has no stat data.
    /// </summary>
    public static StatTracker DeserializeStatData(uint slotIndex)
    {
        StatTracker statTracker;
        using (ES2Reader reader = GlobalSingletonWrapper<SaveLoadMgr>.Instance.GetSaveReader())
        {
            if (StatTracker.HasStoredSaveData(slotIndex, reader))
            {
                statTracker = StatTracker.Load(slotIndex, reader);
                statTracker.PostDeserialize();
            }
            else
            {
                statTracker = null;
            }
        }
        return statTracker;
    }
    public static void DeleteStatData(uint slotIndex, ES2Writer writer)
    {
        StatTracker.Delete(slotIndex, writer);
    }
    public static void Copy(uint srcSlot, uint dstSlot)
    {
        StatTracker.Copy(srcSlot, dstSlot);
    }
    
    /// <summary>
    /// Sets the chapter-end event and submits stats only the first time a chapter is completed.
    /// Repeat completions skip the leaderboard and stat submission but still record
    /// JustBeatChapter, and completing CH5 always saves the app data flag.
    /// </summary>
    public void HandleChapterComplete(ProgressionDatabase.EChapter chapter)
    {
        string chapterEndEventID = ProgressionDatabase.GetEndChapterEventID(chapter);
        if (!HasEventIDTriggered(chapterEndEventID))
        {
            SetEventIDToTriggered(chapterEndEventID);

            // Only post a speedrun leaderboard entry if we're actually playing the game not on the easiest difficulty
            if (((Difficulty)InGameOptions.Instance.DifficultySetting) > Difficulty.Easy)
            {
                // Scales playtime by 1000 and rounds halves away from zero. For example, 12.3456
                // becomes 12346.
                long playtime = (long)System.Math.Round(this._statTracker.CurrentEpisode.Playtime * 1000.0, System.MidpointRounding.AwayFromZero);

                StatTracker.PostSpeedRunLeaderboardEntry(chapter, playtime);
            }

            if (ProgressionMgr.StatTracker != null)
            {
                ProgressionMgr.StatTracker.CurrentEpisode.SubmitEpisodeStats();
            }
        }

        GlobalSingletonWrapper<GlobalAppController>.Instance.CachedAppSaveData.JustBeatChapter = chapter;

        if( chapter == ProgressionDatabase.EChapter.CH5 )
        {
            GlobalSingletonWrapper<GlobalAppController>.Instance.CachedAppSaveData.HasBeatenChapter5 = true;
            GlobalSingletonWrapper<GlobalAppController>.Instance.SaveAppSaveData();
        }
    }

    public bool HasBegunChapter(ProgressionDatabase.EChapter chapter)
    {
        return HasEventIDTriggered(ProgressionDatabase.GetBeginChapterEventID(chapter));
    }

    public bool HasCompletedChapter(ProgressionDatabase.EChapter chapter)
    {
        return HasEventIDTriggered(ProgressionDatabase.GetEndChapterEventID(chapter));
    }

    /// <summary>
    /// Uses the owning chapter of the active SceneMaster, falling back to the stored chapter when
    /// there is none.
    /// </summary>
    public ProgressionDatabase.EChapter GetOwnerChapter()
    {
        ProgressionDatabase.EChapter chapter;
        if (SceneMaster.Instance != null)
        {
            chapter = SceneMaster.Instance.OwnerChapter;
        }
        else
        {
            chapter = _currentChapter;
        }
        return chapter;
    }

    /// <summary>
    /// True when the end event of the stored current chapter has already been triggered, meaning
    /// the chapter being played was finished before.
    /// </summary>
    public bool IsInGamePlus()
    {
        return HasEventIDTriggered(ProgressionDatabase.GetEndChapterEventID(_currentChapter));
    }

    /// <summary>
    /// Handles the engine's LevelCompleted event by passing the current config, which may be null,
    /// to PrinterPuzzleController.
    /// </summary>
    private void OnBlueprintPrintingComplete()
    {
        PrinterPuzzleController.OnBlueprintPrintingComplete(this.BlueprintConfig);
    }

    public void OnUserSlotSelected()
    {
        FlushActiveData();
    }

    /// <summary>
    /// OnUserSlotSelected calls this so that a newly chosen slot starts from empty progression and
    /// stats.
    /// </summary>
    public void FlushActiveData()
    {
        this.ResetProgressionData();
        this.ResetStatTrackerData();
    }
}
