/*
 * Persists game save data across numbered user slots. It selects a slot, and creates, deletes,
 * copies and converts slot data, then writes or reads checkpoint saves built from player,
 * progression, stat and world-state data. Every checkpoint save first passes CanSerialize, which
 * checks slot selection, deserialization state, registered blocking functions and a cooldown
 * measured in scaled play time. The save then serializes the cached player snapshot with the other
 * data and ends in HandlePostSaveDataChanges, which refreshes timestamps, raises OnPostReconcile
 * and, while slot 0 is selected, commits the slot's files as a snapshot, queuing commits that
 * overlap. Init wires gameplay events such as respawn, confinement and menu exit to delayed
 * autosaves, and OnDestroy unhooks them.
 */
using UnityEngine;
using System.Collections;
using System;
using System.IO;
using System.Collections.Generic;

using MapMode;

public class SaveLoadMgr : GlobalSingletonWrapper<SaveLoadMgr>
{
	/// <summary>
	/// Invoked by InternalCheckpointSave after its checks pass and just before SaveGameData(true)
	/// writes anything.
	/// </summary>
	public static System.Action OnSaveGame;
	/// <summary>
	/// Raised at the very end of LoadPlayer, after live state, chapter, costume and spawn have been
	/// handled.
	/// </summary>
	public Action OnPlayerLoaded;

    public const string ARCHIVED_SAVE_DIR = "ArchivedSaves";

    /// <summary>
    /// Registered delegates veto checkpoint saves: when CanSerialize is called with
    /// respectCanSerialize, any delegate returning true makes it return false.
    /// </summary>
    public delegate bool BlockSerializationFn();

    /// <summary>
    /// Passed as deleteSourceSaveData for every slot by AttemptToConvertAllSaveDatas_V1_to_V2.
    /// </summary>
    public static readonly bool SHOULD_DELETE_OLD_SOURCE_SAVE_DATA = true;

	/// <summary>
	/// Set true only after a successful live-state snapshot or a non-null load;
	/// SerializeCachedPlayerSaveData writes nothing while it is false.
	/// </summary>
	private bool _hasCachedPlayerSaveData = false;
	private PlayerSaveData _cachedPlayerSaveData = null;

	/// <summary>
	/// Negative infinity makes the cooldown test in CanSerialize always pass; it is reset to this
	/// on slot selection, level load and the auto-commit fallback.
	/// </summary>
	private double _lastSaveGameTimeStamp = double.NegativeInfinity;
	/// <summary>
	/// Cooldown in scaled gameplay seconds. Example: last save at 100.0 and current time 108.5
	/// gives 8.5, which is &lt;= 9, so CanSerialize blocks; at 109.1 the difference is 9.1 and the
	/// save is allowed.
	/// </summary>
	private const double LastSaveGameTimeStampDeltaAllowed = 9.0;

	/// <summary>
	/// Created in Init and nulled in OnDestroy, so RegisterBlockSerializationFn and
	/// UnregisterBlockSerializationFn need Init to have run.
	/// </summary>
	private List<BlockSerializationFn> _blockSerializationFnList = null;

	public static event Action<bool> OnPostReconcile;

    // Save related Toaster
	private GameObject _uiSaveTriggeredToast = null;

    /// <summary>
    /// Written as the first line of the snapshot metadata file; AutoCommitConflicted replaces it
    /// with the clone name returned by conflict resolution.
    /// </summary>
    private string snapshotName;
    /// <summary>
    /// True from the start of CommitSaveAsSnapshot until CheckQueue runs from a completion
    /// callback; while it is set, new commit requests go into the three queues.
    /// </summary>
    private bool commitInProgress;
    /// <summary>
    /// The three queues are always enqueued together, null callbacks included, so entry i in each
    /// belongs to the same deferred commit.
    /// </summary>
    private Queue<Action> queuedSuccessCallbacks = new Queue<Action>();
    private Queue<Action<int>> queuedFailCallbacks = new Queue<Action<int>>();
    private Queue<Action<string>> queuedConflictCallbacks = new Queue<Action<string>>();

    public bool HasCachedPlayerSaveData { get { return _hasCachedPlayerSaveData; } }
	public PlayerSaveData CachedPlayerSaveData { get { return _cachedPlayerSaveData; } }

    /// <summary>
    /// True from the moment DelayedNoCooldownCheckpointSave starts its coroutine until that
    /// coroutine finishes its save.
    /// </summary>
    public bool SaveQueued { get { return delayedSave != null; } }

    public static void CallPostReconcile()
    {
		if (OnPostReconcile != null)
		{
			// Listeners always receive true here.
			OnPostReconcile(true);
		}
    }

    #region Wrapper Overrides

    protected override string GetInstantiatedObjectName()
    {
        return "Save/Load Manager";
    }

    /// <summary>
    /// Clears caches with a full live-state purge before hooking level-load, world-cache,
    /// confinement, respawn, menu-exit and conflict events.
    /// </summary>
    protected override void Init()
    {
        ClearCachedSaveData();

        LevelLoadMgr.OnLevelLoad += OnLevelLoad;

        WorldStateSaveData.OnCacheWorldState += CharacterSpawner.CacheWorldState_StoreAliveCharacterState;
        ConfinementCell.OnLockedUp += OnConfinementCellLockedUp;
        PlayerRespawnPoint.OnRespawn += OnRespawnSkip;
        SecurityScreens.OnBeastMenuExit += OnBeastMenuExit;

        iCloudPlayerPrefs.HandlePotentialConflictEvent += HandlePotentialConflict;

        _blockSerializationFnList = new List<BlockSerializationFn>();
        // LevelSerializer's pause and resume hooks become a Request and a Release on one
        // SafeRequester built around TimeManager.RequestPause, so both go through the same
        // requester.
        var requestPause = new SafeRequester(TimeManager.RequestPause);
        LevelSerializer.PauseGame = () =>
        {
            requestPause.Request();
        };
        LevelSerializer.ResumeGame = () =>
        {
            requestPause.Release();
        };
    }

    protected override void OnDestroy()
    {
        // Passes false so that tearing down the manager does not push default player data into
        // live state.
        ClearCachedSaveData(false);

        MapMode.ProgressionData.Clear();

        LevelLoadMgr.OnLevelLoad -= OnLevelLoad;

        WorldStateSaveData.OnCacheWorldState -= CharacterSpawner.CacheWorldState_StoreAliveCharacterState;
        ConfinementCell.OnLockedUp -= OnConfinementCellLockedUp;
        PlayerRespawnPoint.OnRespawn -= OnRespawnSkip;
        SecurityScreens.OnBeastMenuExit -= OnBeastMenuExit;

        LevelSerializer.PauseGame = null;
        LevelSerializer.ResumeGame = null;

        _blockSerializationFnList.Clear();
        _blockSerializationFnList = null;

        _uiSaveTriggeredToast = null;

        base.OnDestroy();
    }

    #endregion Wrapper Overrides

    #region SES Public Interface

    public static bool IsDeserializing { get { return LevelSerializer.IsDeserializing; } }

    // USER SLOT SELECTION INTERFACE

    public static bool IsUserSlotIndexValid(uint slotIndex)
    {
        // Slots run from 0 to MaxUserSlots - 1; the parameter is unsigned, so only the upper bound
        // needs checking.
        return slotIndex < SaveLoadUtils.MaxUserSlots;
    }

    public static string GetUserSlotLabel(uint slotIndex)
    {
        // Slot 2 gives "UserSlot2". The label is stored as LevelSerializer.PlayerName and compared
        // by IsUserSlotSelected and HandlePostSaveDataChanges.
        return "UserSlot" + slotIndex;
    }

    /// <summary>
    /// Returns false and changes nothing for an out-of-range index; otherwise it makes the slot
    /// current through LevelSerializer.PlayerName.
    /// </summary>
    public bool SelectUserSlot(uint slotIndex, bool purgeActiveState = true)
    {
        bool wasUserSlotSelected = false;

        if (IsUserSlotIndexValid(slotIndex))
        {
            // Caches are cleared only when switching away from an already selected slot;
            // purgeActiveState decides whether live state is reset too.
            if(IsUserSlotSelected())
            {
                ClearCachedSaveData(purgeActiveState);
            }

            if(GlobalSingletonWrapper<GlobalAppController>.Instance.HasCachedAppSaveData)
            {
                // The app-level save data records the last played slot only when that data is
                // already cached.
                GlobalSingletonWrapper<GlobalAppController>.Instance.CachedAppSaveData.LastPlayedUserSlot = (int)slotIndex;
            }

            LevelSerializer.PlayerName = GetUserSlotLabel(slotIndex);

            wasUserSlotSelected = true;

            // Resetting the cooldown lets the first checkpoint in the newly selected slot go
            // through immediately.
            ResetLastSaveGameTimeStamp();
        }

        return wasUserSlotSelected;
    }

    /// <summary>
    /// Wipes the slot and writes fresh player data for the given difficulty and the current control
    /// scheme. The snapshot commit in HandlePostSaveDataChanges depends on the currently selected
    /// slot, not on slotIndex.
    /// </summary>
    public void CreateNewUserSaveData(uint slotIndex, Difficulty difficulty = Difficulty.Normal)
    {
        // DeleteUserSlotSaveData also clears this manager's caches and purges live state.
        DeleteUserSlotSaveData(slotIndex);

        PlayerSaveData playerSaveData = new PlayerSaveData();
        playerSaveData.PrepForDifficulty(difficulty);
        playerSaveData.PrepForGamepadMode(GlobalSingletonWrapper<ActiveControlsManager>.Instance.UsingGamepadControls());

        using (ES2Writer writer = GetSaveWriter())
        {
            playerSaveData.Save(slotIndex, writer);
            ProcessSaveWriter(writer);
        }

        HandlePostSaveDataChanges();
    }

    public string GetCurrentUserSlotLabel()
    {
        return LevelSerializer.PlayerName;
    }

    public bool IsUserSlotSelected()
    {
        // A null or empty PlayerName means no slot is selected, which blocks both serialization
        // and deserialization.
        return !string.IsNullOrEmpty(GetCurrentUserSlotLabel());
    }

    // ------------------ //

    // SNAPSHOTS INTERFACE
    public void SetSnapshotName(string name)
    {
        snapshotName = name;
    }
    /// <summary>
    /// Extracts the four data files of slot slotIndex from a snapshot, in the order player,
    /// progression, stats, world, which must match the order SaveSlotAsSnapshot writes. Returns
    /// false only after an IOException.
    /// </summary>
    public bool SaveSnapshotAsSlot(uint slotIndex, string filePath)
    {
        string playerSDPath = Path.Combine(Application.persistentDataPath, PlayerSaveData.GetCurrentSaveFilePath(slotIndex));
        string progSDPath = Path.Combine(Application.persistentDataPath, MapMode.ProgressionData.GetCurrentSaveFilePath(slotIndex));
        string statsSDPath = Path.Combine(Application.persistentDataPath, StatTracker.GetCurrentSaveFilePath(slotIndex));
        string worldSDPath = Path.Combine(Application.persistentDataPath, WorldStateSaveData.GetCurrentSaveFilePath(slotIndex));

        try
        {
            using (BinaryReader reader = new BinaryReader(File.Open(filePath, FileMode.Open, FileAccess.Read)))
            {
				int format = SnapshotsUtils.GetFormat(reader);

				switch (format)
				{
					// Formats 0 and 1 share one layout. Any other format is logged, nothing is
					// extracted, and the method still returns true.
					case 0:
					case 1:
						SnapshotsUtils.StreamFileOutOfSnapshot(reader, playerSDPath);
						SnapshotsUtils.StreamFileOutOfSnapshot(reader, progSDPath);
						SnapshotsUtils.StreamFileOutOfSnapshot(reader, statsSDPath);
						SnapshotsUtils.StreamFileOutOfSnapshot(reader, worldSDPath);
						break;
					default:
						Debug.LogError("[Snapshots] Undefined snapshot format: " + format);
						break;
				}
            }
        }
        catch (IOException e)
        {
            Debug.LogError("[Snapshots] Caught exception while reading snapshot:");
            Debug.LogException(e);

            // On an I/O failure the slot is wiped, so a partly extracted set of files does not
            // stay in it.
            DeleteUserSlotSaveData(slotIndex);

            return false;
        }

        return true;
    }

    /// <summary>
    /// Uses the paths of the currently selected slot. It writes format 1 and then the four files in
    /// the same order SaveSnapshotAsSlot reads them.
    /// </summary>
    public void SaveSlotAsSnapshot(string filePath)
    {
        string playerSDPath = Path.Combine(Application.persistentDataPath, PlayerSaveData.GetCurrentSaveFilePath());
        string progSDPath = Path.Combine(Application.persistentDataPath, MapMode.ProgressionData.GetCurrentSaveFilePath());
        string statsSDPath = Path.Combine(Application.persistentDataPath, StatTracker.GetCurrentSaveFilePath());
        string worldSDPath = Path.Combine(Application.persistentDataPath, WorldStateSaveData.GetCurrentSaveFilePath());

        using (BinaryWriter writer = new BinaryWriter(File.Open(filePath, FileMode.Create, FileAccess.Write)))
        {
			SnapshotsUtils.SetFormat(writer, 1);
			SnapshotsUtils.StreamFileIntoSnapshot(writer, playerSDPath);
			SnapshotsUtils.StreamFileIntoSnapshot(writer, progSDPath);
			SnapshotsUtils.StreamFileIntoSnapshot(writer, statsSDPath);
			SnapshotsUtils.StreamFileIntoSnapshot(writer, worldSDPath);
        }
    }
    
    // ------------------ //

    public bool CanSerialize(bool respectCooldown, bool respectCanSerialize)
    {
        // The checks run cheapest first; the cooldown and blocker checks apply only when their
        // flags ask for them.
        if (!IsUserSlotSelected())
        {
            return false;
        }

        if (IsDeserializing)
        {
            return false;
        }

        if (respectCanSerialize && ProgressionMgr.ShouldBlockSerialization())
        {
            return false;
        }

        // Uses the ProgressionMgr instance's scaled play time against the last recorded save time;
        // see the cooldown constant for a worked example.
        if (respectCooldown && (GlobalSingletonWrapper<ProgressionMgr>.Instance.ScaledGamePlayTime - _lastSaveGameTimeStamp) <= LastSaveGameTimeStampDeltaAllowed)
        {
            return false;
        }

        if (respectCanSerialize && _blockSerializationFnList != null &&
            _blockSerializationFnList.Count > 0)
        {
            // Walks the list backwards and skips null entries; the first delegate that returns
            // true blocks the save.
            for (int idx = _blockSerializationFnList.Count - 1; idx >= 0; idx--)
            {
                if (_blockSerializationFnList[idx] != null && _blockSerializationFnList[idx].Invoke())
                {
                    return false;
                }
            }
            return true;
        }
        return true;
    }

    public bool CanDeserialize()
    {
        return IsUserSlotSelected();
    }

    public ES2Reader GetSaveReader()
    {
		return null;
    }

    public ES2Writer GetSaveWriter()
    {
		return null;
    }

    public void ProcessSaveWriter(ES2Writer writer)
	{
        if (writer != null)
        {
            Debug.LogWarning("[SaveLoadMgr] Expected a null writer but got non-null. Did you forget to implement processing for this writer?");
        }
    }

    /// <summary>
    /// When purging, a default PlayerSaveData is copied into live state to reset the player first.
    /// Either way the cache ends up null and the flag false.
    /// </summary>
    private void ClearCachedPlayerSaveData(bool purgeActiveState = true)
    {
        _hasCachedPlayerSaveData = false;

        if(purgeActiveState)
        {
            _cachedPlayerSaveData = new PlayerSaveData();
            _cachedPlayerSaveData.CopyToLiveState();
        }

        _cachedPlayerSaveData = null;
    }

    /// <summary>
    /// Always drops the player and world-state caches. Purging also rebuilds progression data from
    /// a fresh reader and flushes ProgressionMgr's active data if that manager exists.
    /// </summary>
    private void ClearCachedSaveData(bool purgeActiveState = true)
    {
		ClearCachedPlayerSaveData(purgeActiveState);

		WorldStateSaveData.ClearCachedSaveState();

        if (purgeActiveState)
        {
			MapMode.ProgressionData.Clear();

			using (ES2Reader reader = GetSaveReader())
			{
				MapMode.ProgressionData.Initialize(reader);
			}

			if (GlobalSingletonWrapper<ProgressionMgr>.Instance != null)
			{
				GlobalSingletonWrapper<ProgressionMgr>.Instance.FlushActiveData();
			}
		}
    }

    /// <summary>
    /// Writes nothing unless a snapshot or load has filled the cache.
    /// </summary>
    private void SerializeCachedPlayerSaveData(ES2Writer writer)
    {
        if (_hasCachedPlayerSaveData && _cachedPlayerSaveData != null)
        {
            _cachedPlayerSaveData.Save(writer);
        }
    }

	/// <summary>
	/// The flag follows whether Load returned an object, so a failed load leaves the cache marked
	/// empty.
	/// </summary>
	private void DeserializePlayerSaveDataToCache(ES2Reader reader)
	{
		_cachedPlayerSaveData = PlayerSaveData.Load(reader);

		_hasCachedPlayerSaveData = (_cachedPlayerSaveData != null);
	}

    /// <summary>
    /// Returns null for an out-of-range slot or a slot with no stored player data.
    /// </summary>
    public static PlayerSaveData DeserializePlayerSaveData(uint slotIndex)
    {
        if (IsUserSlotIndexValid(slotIndex))
        {
            using (ES2Reader reader = GlobalSingletonWrapper<SaveLoadMgr>.Instance.GetSaveReader())
            {
                if (PlayerSaveData.HasStoredSaveData(slotIndex, reader))
                {
                    return PlayerSaveData.Load(slotIndex, reader);
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Stores the in-memory cooldown time, then has each data type update its persisted timestamp,
    /// passing uint.MaxValue as the slot index.
    /// </summary>
    private void UpdateLastSaveGameTimeStamp()
    {
        _lastSaveGameTimeStamp = GlobalSingletonWrapper<ProgressionMgr>.Instance.ScaledGamePlayTime;

		UpdateLastSaveGameTimeStamp(uint.MaxValue);
    }

	private void UpdateLastSaveGameTimeStamp(uint userSlotIndex)
	{
		PlayerSaveData.UpdateLastSaveGameTimeStamp(userSlotIndex);
		StatTracker.UpdateLastSaveGameTimeStamp(userSlotIndex);
		WorldStateSaveData.UpdateLastSaveGameTimeStamp(userSlotIndex);
		MapMode.ProgressionData.UpdateLastSaveGameTimeStamp(userSlotIndex);
	}

    private void ResetLastSaveGameTimeStamp()
    {
        _lastSaveGameTimeStamp = double.NegativeInfinity;
    }

    /// <summary>
    /// Returns true when a save was started. Callers choose which CanSerialize checks apply, and
    /// SaveGameData(true) re-captures live state before writing.
    /// </summary>
    private bool InternalCheckpointSave(bool respectCooldown, bool respectCanSerialize)
    {
        if (CanSerialize(respectCooldown, respectCanSerialize))
        {
            LaunchSaveTriggeredToast();
            if (OnSaveGame != null)
            {
            	OnSaveGame();
            }
            SaveGameData(true);
            return true;
        }
        return false;
    }

    public void SaveGameData(bool cacheFirst)
    {
        // Snapshotting first makes the write use the live player and current room rather than
        // whatever was cached earlier.
        if (cacheFirst)
        {
            CachePlayerSaveData();
			WorldStateSaveData.CacheCurrentRoom();
        }
		SaveGameData();
    }
    
    /// <summary>
    /// Rechecks CanSerialize with both flags false, so only slot selection and deserialization
    /// state can stop the write here. Player, progression, stat, checkpoint and room data are
    /// written through one writer.
    /// </summary>
    public void SaveGameData()
    {
        if (GlobalSingletonWrapper<SaveLoadMgr>.Instance.CanSerialize(false, false))
        {
            using (ES2Writer writer = GetSaveWriter())
            {
                SerializeCachedPlayerSaveData(writer);
                MapMode.ProgressionData.Save(writer);
                GlobalSingletonWrapper<ProgressionMgr>.Instance.SerializeStatData(writer);
				WorldStateSaveData.WriteCheckpointInfo(writer);
				WorldStateSaveData.SaveAllRooms(writer);
                ProcessSaveWriter(writer);
            }

            HandlePostSaveDataChanges();
        }
    }

    private void HandlePotentialConflict()
    {

    }

    /// <summary>
    /// Serializes commits: while one is pending, the callbacks are queued. Otherwise it writes the
    /// intermediate snapshot and a metadata file (name, total playtime in milliseconds, caption)
    /// and hands both to SnapshotsWrapper.
    /// </summary>
    public void CommitSaveAsSnapshot(Action onCommitSucceeded = null, System.Action<int> onCommitFailed = null, Action<string> onCommitConflicted = null)
    {
        if (commitInProgress)
        {
            queuedSuccessCallbacks.Enqueue(onCommitSucceeded);
            queuedFailCallbacks.Enqueue(onCommitFailed);
            queuedConflictCallbacks.Enqueue(onCommitConflicted);
            return;
        }

        commitInProgress = true;

        SaveSlotAsSnapshot(SnapshotsUtils.SNAPSHOT_INTERMEDIATE_FILE);
        using (StreamWriter streamWriter = new StreamWriter(SnapshotsUtils.METADATA_INTERMEDIATE_FILE))
        {
            streamWriter.WriteLine(snapshotName);
            long totalPlaytime = 0;
            // Sums playtime over episode indices 0 to 4. Example: episodes at 120.5 s and 60.25 s
            // with the rest at 0 give 120500 + 60250 = 180750 ms.
            for (int i = 0; i < 5; i++)
            {
                totalPlaytime += (long)(ProgressionMgr.StatTracker.GetEpisodeStats(i).Playtime * 1000d);
            }
            streamWriter.WriteLine(totalPlaytime);
            string captionString = string.Empty;
            // The caption is the active BioCam's display name, or a fixed localized string when
            // that name is one of the two placeholder values. Without an active BioCam it is the
            // camera-phone string, or otherwise the same fixed string.
            if (BioCamManager.Instance != null && BioCamManager.Instance.ActiveBioCam != null)
            {
                string bioCamDisplayName = BioCamManager.Instance.ActiveBioCam.GetDisplayName();
                if (bioCamDisplayName == "NAME NOT IN XML" ||
                    bioCamDisplayName == "NO GUID COMPONENT")
                {
                    captionString += HardcodedLocalizedTextManager.getLocalizedString("UINetworkBar57989840");
                }
                else
                {
                    captionString += bioCamDisplayName;
                }
            }
            else if (BioCamManager.Instance != null && BioCamManager.Instance.UsingCameraPhone)
            {
                captionString += HardcodedLocalizedTextManager.getLocalizedString("UINetworkBar44611128");
            }
            else
            {
                captionString += HardcodedLocalizedTextManager.getLocalizedString("UINetworkBar57989840");
            }

            // Completion is formatted as a percentage with one decimal in the current culture;
            // 0.4567 appears as about 45.7%, with spacing and symbol placement set by that
            // culture.
            captionString += " — " + ProgressionMgr.StatTracker.GameCompletion().ToString("p1", LocalizationManager.GetCurrentCultureInfo());

            streamWriter.WriteLine(captionString);
        }

        // Delegate addition chains CheckQueue after the caller's callback, and a null success or
        // fail callback leaves just CheckQueue. The conflict callback is passed only when one was
        // supplied, with CheckQueue attached to it.
        SnapshotsWrapper.CommitSnapshot(SnapshotsUtils.SNAPSHOT_INTERMEDIATE_FILE, GlobalSingletonWrapper<ProgressionMgr>.Instance.CurrentCoverImage, SnapshotsUtils.METADATA_INTERMEDIATE_FILE, onCommitSucceeded + CheckQueue, onCommitFailed + CheckQueue, onCommitConflicted != null ? (Action<string>)(onCommitConflicted + CheckQueue) : null);
    }

    private void CheckQueue()
    {
        // The flag is cleared before dequeuing, so the recursive CommitSaveAsSnapshot call starts
        // a real commit instead of queuing itself again.
        commitInProgress = false;

        // The three queues grow together, so their counts stay equal and one dequeue from each
        // rebuilds a single deferred request.
        if (queuedSuccessCallbacks.Count > 0 && queuedFailCallbacks.Count > 0 && queuedConflictCallbacks.Count > 0)
        {
            CommitSaveAsSnapshot(queuedSuccessCallbacks.Dequeue(), queuedFailCallbacks.Dequeue(), queuedConflictCallbacks.Dequeue());
        }
    }

    /// <summary>
    /// Adapts CheckQueue to the failure callback's signature; the code is ignored.
    /// </summary>
    private void CheckQueue(int code)
    {
        CheckQueue();
    }

    /// <summary>
    /// Adapts CheckQueue to the conflict callback's signature; the id is ignored.
    /// </summary>
    private void CheckQueue(string conflictId)
    {
        CheckQueue();
    }

    /// <summary>
    /// For any reason other than 5, the current progress is moved into slot 1: the player cache is
    /// kept, slot 1 is selected, a localized alert is shown, the cache is saved there, and slot 0
    /// is deleted without purging live state.
    /// </summary>
    private void AutoCommitFail(int reason)
    {
        if (reason == 5) return;
        PlayerSaveData playerSaveDataToKeep = _cachedPlayerSaveData;
        bool hadCachedPlayerSaveData = _hasCachedPlayerSaveData;
        // SelectUserSlot clears the cache when a slot is already selected, which is why the saved
        // cache and flag are put back right after.
        SelectUserSlot((uint)1, false);
        _cachedPlayerSaveData = playerSaveDataToKeep;
        _hasCachedPlayerSaveData = hadCachedPlayerSaveData;
        ResetLastSaveGameTimeStamp();
        DWAlertWrapper.ShowAlert(null, HardcodedLocalizedTextManager.getLocalizedString("SaveLoadMgr25835196"), HardcodedLocalizedTextManager.getLocalizedString("SaveLoadMgr58094304"), HardcodedLocalizedTextManager.getLocalizedString("SaveLoadMgr37597604"),null,4);
        // Slot 1 is now current, so the post-save step in this save does not start another
        // snapshot commit.
        SaveGameData();
        HandleOnDeleteUserSlot(0, false);
    }

    /// <summary>
    /// Starts conflict resolution. If a clone is created, the commit is retried under the clone's
    /// name with the same automatic handlers; otherwise it falls back to AutoCommitFail with 4004,
    /// which is not 5, so the slot 1 fallback runs.
    /// </summary>
    private void AutoCommitConflicted(string conflictId)
    {
        Action<bool, bool, string> SuccessActionHandler = delegate (bool success, bool cloneCreated, string cloneName)
        {
            if (cloneCreated)
            {
                snapshotName = cloneName;
                CommitSaveAsSnapshot(null, AutoCommitFail, AutoCommitConflicted);
            }
            else
            {
                AutoCommitFail(4004);
            }
        };

        SnapshotsUtils.BeginConflictResolution(conflictId, SuccessActionHandler);
    }

    /// <summary>
    /// Runs after every write: updates timestamps, notifies reconcile listeners, and commits a
    /// snapshot only while the current slot label equals slot 0's label.
    /// </summary>
    public void HandlePostSaveDataChanges()
    {
        UpdateLastSaveGameTimeStamp();

		CallPostReconcile();

        if (GetCurrentUserSlotLabel() == GetUserSlotLabel(0))
        {
            CommitSaveAsSnapshot(null, AutoCommitFail, AutoCommitConflicted);
        }
    }

    /// <summary>
    /// Skips both the cooldown and the registered blockers.
    /// </summary>
    public bool PerformFullSave()
    {
        return InternalCheckpointSave(false, false);
    }

    /// <summary>
    /// Honors the blockers but not the cooldown, records the player position, then saves;
    /// InternalCheckpointSave rechecks only slot and deserialization state.
    /// </summary>
    public bool NoCooldownCheckpointSave()
    {
        if (CanSerialize(false, true))
        {
            GlobalSingletonWrapper<ProgressionMgr>.Instance.CachePlayerPosition();

            return InternalCheckpointSave(false, false);
        }
        return false;
    }

    public bool SceneLoadTransitionCheckpointSave()
    {
        return AllowAutosaving() && InternalCheckpointSave(false, false);
    }

    public static bool AllowAutosaving()
    {
        // Autosaving is off whenever the difficulty has the Survival mask set.
        return !InGameOptions.Instance.DifficultySetting.GetIsOnMask(DifficultyMask.Survival);
    }

    public bool PlayerSpawnLinkCheckpointSave()
    {
        // The only checkpoint entry point here that honors both the cooldown and the blockers.
        return AllowAutosaving() && InternalCheckpointSave(true, true);
    }

    private Coroutine delayedSave = null;
    /// <summary>
    /// Only one delayed save can be pending, and later calls are dropped until it runs. The delay
    /// is capped at 5 s, so 8 becomes 5. The toast appears at once only if a save with cooldown and
    /// blockers would pass now, while the final save ignores the cooldown.
    /// </summary>
    public void DelayedNoCooldownCheckpointSave(float delayInSeconds = 0.5f)
    {
        if (delayedSave != null)
        {
            return;
        }

        if (delayInSeconds > 5)
        {
            delayInSeconds = 5;
        }

        if (CanSerialize(true, true))
        {
            LaunchSaveTriggeredToast();
        }
        
        delayedSave = StartCoroutine(DelayedNoCooldownAutoSave(delayInSeconds));
    }

    private void LaunchSaveTriggeredToast()
    {
        // The toast object is created once and only re-shown afterwards.
        if (_uiSaveTriggeredToast == null)
        {
            _uiSaveTriggeredToast = SavingCircle.Instantiate(SavingCircle.CircleType.Saving);
        }
        else
        {
            SavingCircle.GetFrom(_uiSaveTriggeredToast).Show();
        }
    }
    
    public bool HasExistingProfileData(ES2Reader reader)
    {
        return PlayerSaveData.HasStoredSaveData(reader);
    }

    /// <summary>
    /// Requires a selected slot plus stored player and world-state data in the same reader.
    /// </summary>
    public bool CanResumeCheckpoint()
    {
        using (ES2Reader reader = GlobalSingletonWrapper<SaveLoadMgr>.Instance.GetSaveReader())
        {
            return CanDeserialize() &&
                   HasExistingProfileData(reader) &&
                   WorldStateSaveData.HasStoredSaveData(reader);
        }
    }

    public static bool HasExistingProfileData(uint slotIndex)
    {
        if (IsUserSlotIndexValid(slotIndex))
        {
            using (ES2Reader reader = GlobalSingletonWrapper<SaveLoadMgr>.Instance.GetSaveReader())
            {
                return PlayerSaveData.HasStoredSaveData(slotIndex, reader);
            }
        }

        return false;
    }

    public bool ResumeCheckpoint(bool loadWorldState, bool isReload)
    {
        using (ES2Reader reader = GetSaveReader())
        {
            return ResumeCheckpoint(reader, loadWorldState, isReload);
        }
    }

    /// <summary>
    /// Returns true when a world load has started, when a scene transition to the stored next scene
    /// has started, or when world state was not requested. Without stored world state and without a
    /// usable next scene it returns false.
    /// </summary>
    public bool ResumeCheckpoint(ES2Reader reader, bool loadWorldState = true, bool isReload = false)// for when the data has already been parsed
    {
        if (CanResumeCheckpoint())
        {
            DeserializePlayerSaveDataToCache(reader);

            GlobalSingletonWrapper<ProgressionMgr>.Instance.DeserializeStatData(reader);

            if (loadWorldState)
            {
                if (WorldStateSaveData.HasStoredSaveData(reader))
                {
                    // The flag is raised before LoadCheckpoint so code that checks it sees the
                    // load as pending.
                    WorldStateSaveData.LoadWaitingOrInProgress = true;
                    WorldStateSaveData.LoadCheckpoint(reader, true);
                    return true;
                }
                else
                {
                    PlayerSpawnSaveData playerSpawnSaveData = GlobalSingletonWrapper<SaveLoadMgr>.Instance.CachedPlayerSaveData.PlayerSpawnSaveData;
                    if (playerSpawnSaveData != null &&
                        playerSpawnSaveData.UseNextSceneToLoad)
                    {
						WorldStateSaveData.LoadWaitingOrInProgress = false;
                        // Reads the spawn data from the cache that
                        // DeserializePlayerSaveDataToCache just filled; the last argument is the
                        // negation of isReload.
                        SceneLoadTransition.LoadScene_FadeOutFadeIn(playerSpawnSaveData.NextSceneToLoad, Color.black, 1f, 1f, null, !isReload);
                        return true;
                    }
                }
            }
            else
            {
                WorldStateSaveData.LoadWaitingOrInProgress = false;
                return true;
            }
		}
        
        return false;
    }

    /// <summary>
    /// With autosaving off, ResumeCheckpoint is skipped and the existing cache is prepared in
    /// place; with it on, the cache is reloaded without world state first. The prepared data is
    /// written back only when autosaving is allowed.
    /// </summary>
    public void PrepForNewEpisode(ProgressionDatabase.EChapter episode, ES2Reader reader)
    {
        if (CanResumeCheckpoint())
        {
            if (!AllowAutosaving() || ResumeCheckpoint(reader, false, false))
            {
                if (_cachedPlayerSaveData != null)
                {
                    _cachedPlayerSaveData.PrepForNewChapter(episode);
                    _cachedPlayerSaveData.ResetPlayerSpawnData();
                    // The hacker level is clamped using ProgressionMgr's current chapter, not the
                    // episode argument.
                    HandleChapterSpecificPlayerSaveDataChanges(_cachedPlayerSaveData, GlobalSingletonWrapper<ProgressionMgr>.Instance.CurrentChapter);

                    if (episode == ProgressionDatabase.EChapter.CH4 || episode == ProgressionDatabase.EChapter.CH5)
                    {
                        // hack to ensure the world only loads fresh when starting a new episode.
                        WorldStateSaveData.ClearCachedSaveState();
                    }

                    if (AllowAutosaving())
                    {
                        using (ES2Writer writer = GetSaveWriter())
                        {
                            SerializeCachedPlayerSaveData(writer);
                            ProcessSaveWriter(writer);
                        }

                        HandlePostSaveDataChanges();
                    }
                }
            }
        }
    }

    private void HandleChapterSpecificPlayerSaveDataChanges(PlayerSaveData playerSaveData, ProgressionDatabase.EChapter chapter)
    {
     	// Caps the level at the chapter-start maximum. Example: level 7 with a maximum of 5
     	// becomes 5, and level 3 stays 3.
     	int correctedHackerLevel = Mathf.Min(playerSaveData.HackerLevel, ProgressionDatabase.GetMaxHackerLevelForChapterStart(chapter));
        playerSaveData.FixHackerLevel(correctedHackerLevel);
    }

    public void TransitionToNewDifficultySetting(Difficulty difficulty)
    {
        // Acts only when the difficulty actually changes and a resumable checkpoint exists.
        if((Difficulty)InGameOptions.Instance.DifficultySetting != difficulty &&
            CanResumeCheckpoint())
        {
			string analyticsString = AnalyticsManager.GetAnalyticsStringFromHierarchy(new string[] { "InGameDifficultyChanged", 
																									 difficulty.ToString(), 
																									 GlobalSingletonWrapper<ProgressionMgr>.Instance.CurrentChapter.ToString() });
			AnalyticsManager.NewEvent(analyticsString);

			// The player data is reloaded from storage, given the new difficulty, written back,
			// and then the checkpoint is resumed with world state.
			using (ES2Reader reader = GetSaveReader())
			{
				DeserializePlayerSaveDataToCache(reader);
			}
            
			if(_cachedPlayerSaveData != null)
            {
                _cachedPlayerSaveData.PrepForDifficulty(difficulty);

				using (ES2Writer writer = GetSaveWriter())
				{
					SerializeCachedPlayerSaveData(writer);
					ProcessSaveWriter(writer);
				}

				HandlePostSaveDataChanges();
            }

				// This resume runs even when no player data could be loaded.
				using (ES2Reader reader = GetSaveReader())
				{
					ResumeCheckpoint(reader, true, false);
				}
		}
    }

    public void ReloadSave()
    {
        // With nothing to resume, the main menu is launched and the screen fade cleared instead.
        if (CanResumeCheckpoint())
        {
			using (ES2Reader reader = GetSaveReader())
			{
				Debug.Log("[SaveLoadMgr] Reloading from last save game.", this);
                ResumeCheckpoint(reader, true, true);
			}
        }
        else
        {
            Debug.LogWarning("[SaveLoadMgr] No save data to reload. Loading main menu.", this);
            GlobalAppController.LaunchMainMenu();
            ScreenColorFade.ClearFade(1f);
        }
    }

    private void OnLevelLoad()
    {
        ResetLastSaveGameTimeStamp();
    }

    private void OnConfinementCellLockedUp(ConfinementCell cell)
    {
        // Schedules the capture autosave when autosaving is allowed, then in Survival reloads the
        // last save instead.
        OnRespawnSkip();

        if (InGameOptions.Instance.DifficultySetting.GetIsOnMask(DifficultyMask.Survival))
        {
            GlobalSingletonWrapper<SaveLoadMgr>.Instance.ReloadSave();
        }
    }

    private void OnRespawnSkip()
    {
        if (AllowAutosaving())
        {
            OnCapture();
        }
    }

    private void OnCapture()
    {
        // Captures wait 1.2 s before the save.
        DelayedNoCooldownCheckpointSave(1.2f);
    }

    private void OnBeastMenuExit()
    {
        if (AllowAutosaving())
        {
            Actor player = Actor.GetPlayer();
            // Leaving the menu saves only while the player is inside a safe room.
            if (player != null && player.IsInSafeRoom())
            {
                DelayedNoCooldownCheckpointSave(.5f);
            }
        }
    }

    private IEnumerator DelayedNoCooldownAutoSave(float autoSaveDelayTime)
    {
        // Uses real time since startup, so the delay keeps running while the game is paused or the
        // time scale is zero.
        float targetTime = Time.realtimeSinceStartup + autoSaveDelayTime;

        while (Time.realtimeSinceStartup < targetTime)
        {
            yield return null;
        }

        NoCooldownCheckpointSave();

        // Cleared after the save, which lets a new delayed save be scheduled and makes SaveQueued
        // false.
        delayedSave = null;
    }

	/// <summary>
	/// The cache is replaced only when the live snapshot succeeds; on failure the previous cache
	/// and flag stay.
	/// </summary>
	public void CachePlayerSaveData()
	{
		PlayerSaveData playerSaveData = new PlayerSaveData();
		if(playerSaveData.CacheLiveStateSnapshot())
		{
			_cachedPlayerSaveData = playerSaveData;
			_hasCachedPlayerSaveData = true;
		}
	}

	/// <summary>
	/// Returns false when nothing is cached; otherwise the result of copying the cache into live
	/// state.
	/// </summary>
	public bool LoadCachedPlayerSaveData()
	{
        if (_hasCachedPlayerSaveData)
        {
            return _cachedPlayerSaveData.CopyToLiveState();
        }

        return false;
	}

    public void LoadPlayer()
    {
        LoadCachedPlayerSaveData();

        if (GlobalSingletonWrapper<ProgressionMgr>.Instance != null)
        {
            if (SceneMaster.Instance != null)
            {
                // When a scene master exists, an unknown chapter or one earlier than the owner
                // chapter is raised to the owner chapter.
                if (GlobalSingletonWrapper<ProgressionMgr>.Instance.CurrentChapter == ProgressionDatabase.EChapter.Unknown ||
                    GlobalSingletonWrapper<ProgressionMgr>.Instance.CurrentChapter < GlobalSingletonWrapper<ProgressionMgr>.Instance.GetOwnerChapter())
                {
                    GlobalSingletonWrapper<ProgressionMgr>.Instance.SetCurrentChapter(GlobalSingletonWrapper<ProgressionMgr>.Instance.GetOwnerChapter());
                }
            }
            DoHardcodedStoryThings();
        }

        if (Actor.GetPlayer() != null)
        {
            GlobalSingletonWrapper<ProgressionMgr>.Instance.SpawnPlayer();
        }

        if (OnPlayerLoaded != null)
        {
            OnPlayerLoaded();
        }
    }

    /// <summary>
    /// Works in pairs: in CH4 a non-default costume's ID is stored and the default is worn; in any
    /// other chapter a stored ID is worn again and then cleared.
    /// </summary>
    private void DoHardcodedStoryThings()
    {
        if (GlobalSingletonWrapper<ProgressionMgr>.Instance.CurrentChapter == ProgressionDatabase.EChapter.CH4)
        {
            if (GlobalSingletonWrapper<ProgressionMgr>.Instance.CostumeWearer.CurrentCostume != CostumeDatabase.Default)
            {
                GlobalSingletonWrapper<ProgressionMgr>.Instance.HiddenCostumeId = GlobalSingletonWrapper<ProgressionMgr>.Instance.CostumeWearer.CurrentCostume.ID;
                GlobalSingletonWrapper<ProgressionMgr>.Instance.CostumeWearer.SetCostume(CostumeDatabase.Default);
            }
        }
        else if (!string.IsNullOrEmpty(GlobalSingletonWrapper<ProgressionMgr>.Instance.HiddenCostumeId))
        {
            ICostume hiddenCostume = CostumeDatabase.Instance.Get(GlobalSingletonWrapper<ProgressionMgr>.Instance.HiddenCostumeId);
            GlobalSingletonWrapper<ProgressionMgr>.Instance.CostumeWearer.SetCostume(hiddenCostume);
            GlobalSingletonWrapper<ProgressionMgr>.Instance.HiddenCostumeId = null;
        }
    }

    /// <summary>
    /// Duplicates are allowed; Unregister removes only the first matching entry.
    /// </summary>
    public void RegisterBlockSerializationFn(BlockSerializationFn blockSerializationFn)
    {
        _blockSerializationFnList.Add(blockSerializationFn);
    }

    public void UnregisterBlockSerializationFn(BlockSerializationFn blockSerializationFn)
    {
        _blockSerializationFnList.Remove(blockSerializationFn);
    }

    public static void DeleteAllUserSlotsSaveDatas()
    {
        for (uint userSlot = 0; userSlot < SaveLoadUtils.MaxUserSlots; userSlot++)
        {
            // Each slot is purged in turn, so live state is reset once per slot.
            HandleOnDeleteUserSlot(userSlot, true);
        }
    }

    public static void DeleteUserSlotSaveData(uint slotIndex)
    {
        if(IsUserSlotIndexValid(slotIndex))
        {
            HandleOnDeleteUserSlot(slotIndex, true);
        }
    }

    /// <summary>
    /// Clears this manager's caches whichever slot is deleted, then removes player, stat, world and
    /// progression data through one writer before notifying reconcile listeners.
    /// </summary>
    private static void HandleOnDeleteUserSlot(uint slotIndex, bool purge = true)
    {
		using (ES2Writer writer = GlobalSingletonWrapper<SaveLoadMgr>.Instance.GetSaveWriter())
		{
            GlobalSingletonWrapper<SaveLoadMgr>.Instance.ClearCachedSaveData(purge);

            PlayerSaveData.Delete(slotIndex, writer);
            ProgressionMgr.DeleteStatData(slotIndex, writer);
            WorldStateSaveData.Delete(slotIndex, writer);
			MapMode.ProgressionData.DeleteFile(slotIndex, writer);

            GlobalSingletonWrapper<SaveLoadMgr>.Instance.ProcessSaveWriter(writer);
        }
		CallPostReconcile();
    }

    public static void CopyUserSlot(uint srcSlot, uint dstSlot)
    {
        // Leaves the destination untouched when it already holds player data.
        if(HasExistingProfileData(dstSlot))//will not overwrite existing data
        {
            return;
        }

        PlayerSaveData.Copy(srcSlot, dstSlot);
        ProgressionMgr.Copy(srcSlot, dstSlot);
        WorldStateSaveData.Copy(srcSlot, dstSlot);
		MapMode.ProgressionData.Copy(srcSlot, dstSlot);
	}

    public static void AttemptToConvertAllSaveDatas_V1_to_V2()
    {
		bool requireSave = false;
        // Each slot's result is ORed into requireSave.
        for (uint userSlot = 0; userSlot < SaveLoadUtils.MaxUserSlots; userSlot++)
        {
            requireSave |= AttemptToCovert_V1_to_V2(userSlot, SHOULD_DELETE_OLD_SOURCE_SAVE_DATA);
        }
    }

    public static bool AttemptToCovert_V1_to_V2(uint userSlotIndex, bool deleteSourceSaveData)
    {
        // A slot needs saving if any of the three conversions reports it.
        bool requireSave = false;
        {
			//NOTE: player save data MUST be first
            requireSave |= PlayerSaveData.AttemptToConvert_V1_to_V2(userSlotIndex, deleteSourceSaveData);
			requireSave |= StatTracker.AttemptToConvert_V1_to_V2(userSlotIndex, deleteSourceSaveData);
			requireSave |= WorldStateSaveData.AttemptToConvert_V1_to_V2(userSlotIndex, deleteSourceSaveData);
        }

		return requireSave;
    }

    /// <summary>
    /// Clears VOLATILE save state data and Reloads Player Saved state ONLY to maintain 
    /// Achievements form doing - other global progressions, etc...
    /// </summary>
    public void RefreshSaveStateForMainMenu()
    {
		ClearCachedSaveData(true);

		using (ES2Reader reader = GetSaveReader())
		{
			DeserializePlayerSaveDataToCache(reader);
		}

		if(_cachedPlayerSaveData != null)
		{
			_cachedPlayerSaveData.CopyToLiveState_ImportantUserProfileData();
		}
    }

    #endregion SES Public Interface

	#region Debug Archived Save File Logic
	/// <summary>
	/// Example: "EP2" on Android gives "EP2_GoldenPath_Minimal_Android". iOS adds no suffix, and an
	/// unknown platform is logged and then treated as desktop.
	/// </summary>
	private static string GetEpisodeGoldenPathMinimalLabel(string episodePrefix)
	{
		string archivedSaveName = string.Format("{0}_GoldenPath_Minimal", episodePrefix);

		PlatformVersioningSystem.BuildPlatform currentPlatform = PlatformVersioningSystem.BuildPlatformUtil.GetPlatform();
		switch (currentPlatform)
		{
			case PlatformVersioningSystem.BuildPlatform.ANDROID:
				archivedSaveName += "_Android";
				break;
			case PlatformVersioningSystem.BuildPlatform.AMAZON:
				archivedSaveName += "_Amazon";
				break;
			case PlatformVersioningSystem.BuildPlatform.IOS:
				break;
			case PlatformVersioningSystem.BuildPlatform.MAC:
			case PlatformVersioningSystem.BuildPlatform.PC:
				archivedSaveName += "_Desktop";
				break;
			default:
				Debug.LogError(string.Format("[SaveLoadMgr] Encountered an unknown platform ('{0}') for '{1}' Skip Save. i herd u liek pcgaems", currentPlatform.ToString(), episodePrefix));
				archivedSaveName += "_Desktop";
				break;
		}

		return archivedSaveName;
	}

	public void RestoreArchivedSave_EP1GoldenPathMinimal()
	{
		// Each episode restore pairs that episode's archive with an event ID marking the next
		// chapter as restored.
		RestoreGoldenPathSave(GetEpisodeGoldenPathMinimalLabel("EP1"), "CH2_RESTORED_CH1_GOLDENPATH_MINIMAL");
	}

	public void RestoreArchivedSave_EP2GoldenPathMinimal()
	{
		RestoreGoldenPathSave(GetEpisodeGoldenPathMinimalLabel("EP2"), "CH3_RESTORED_CH2_GOLDENPATH_MINIMAL");
	}

	public void RestoreArchivedSave_EP3GoldenPathMinimal()
	{
		RestoreGoldenPathSave(GetEpisodeGoldenPathMinimalLabel("EP3"), "CH4_RESTORED_CH3_GOLDENPATH_MINIMAL");
	}

	public void RestoreArchivedSave_EP4GoldenPathMinimal()
	{
		RestoreGoldenPathSave(GetEpisodeGoldenPathMinimalLabel("EP4"), "CH5_RESTORED_CH4_GOLDENPATH_MINIMAL");
	}

	/// <summary>
	/// Writes the archived data, reloads the player data, applies the current difficulty and
	/// gamepad mode, adds progressionID once, saves it, and runs the post-save step.
	/// </summary>
	private void RestoreGoldenPathSave(string archivedSaveDir, string progressionID)
	{
		// The difficulty is read before the archive overwrites the player data, so the current
		// setting is what gets applied.
		Difficulty difficultySetting = (Difficulty)InGameOptions.Instance.DifficultySetting;

		using (ES2Writer writer = GetSaveWriter())
		{
			RestoreArchivedSaveData(archivedSaveDir, writer);

			ProcessSaveWriter(writer);
		}

		PlayerSaveData playerSaveData = null;
		using (ES2Reader reader = GetSaveReader())
		{
			playerSaveData = PlayerSaveData.Load(reader);

			playerSaveData.PrepForDifficulty(difficultySetting);
			playerSaveData.PrepForGamepadMode(InGameOptions.Instance.GamepadMode);

			if (playerSaveData.EventIDsTriggered != null &&
				!playerSaveData.EventIDsTriggered.Contains(progressionID))
			{
				playerSaveData.EventIDsTriggered.Add(progressionID);
			}
		}

        using (ES2Writer writer = GetSaveWriter())
        {
            playerSaveData.Save(writer);
			ProcessSaveWriter(writer);
        }

		HandlePostSaveDataChanges();
	}

	public void DebugRestoreArchivedSaveData(string saveLabel)
	{
		using (ES2Writer writer = GetSaveWriter())
		{
			RestoreArchivedSaveData(saveLabel, writer);

			ProcessSaveWriter(writer);
		}
	}

	private void RestoreArchivedSaveData(string saveLabel, ES2Writer writer)
	{
		// Resources paths take the form "ArchivedSaves/<label>/Player", with "Stats" and "World"
		// beside it. A missing asset is skipped, and stats are written without the shared writer.
		string filePath = string.Format("{0}/{1}", ARCHIVED_SAVE_DIR, saveLabel);

		TextAsset playerRawData = Resources.Load(string.Format("{0}/{1}", filePath, "Player")) as TextAsset;
		if (playerRawData != null)
		{
			PlayerSaveData.Save_RawData_Debug(playerRawData.bytes, writer);
		}

		TextAsset statRawData = Resources.Load(string.Format("{0}/{1}", filePath, "Stats")) as TextAsset;
		if (statRawData != null)
		{
            StatTracker.Save_RawData_Debug(statRawData.bytes);
		}

		TextAsset worldRawData = Resources.Load(string.Format("{0}/{1}", filePath, "World")) as TextAsset;
		if (worldRawData != null)
		{
			WorldStateSaveData.Save_RawData_Debug(worldRawData.bytes, writer);
		}
	}
	#endregion Debug Archived Save File Logic
}
