/*
 * Keeps a serializable snapshot of one player's state, copied out of the live game singletons
 * (ProgressionMgr, NetworkMode, AbilityManager, InGameOptions, CostumeDatabase) and written back
 * into them later. CacheLiveStateSnapshot fills the fields from the live objects, CopyToLiveState
 * pushes them back, and Init resets them to defaults. For storage the whole object goes through
 * UnitySerializer and Base64 into one string. That string is kept either under the "PLAYER_SAVE"
 * tag of a shared ES2 reader/writer stream or in a per-slot file named from the user slot label.
 * PlayerSaveDataSerializer_PlayerPrefs reads the same Base64 form from iCloudPlayerPrefs keys, and
 * AttemptToConvert_V1_to_V2 uses it to move that data into ES2 storage.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Serialization;
using System.IO;
using System.Runtime.CompilerServices;
using PlatformVersioningSystem;

[DoNotSerializePublic]
public class PlayerSaveData
{
    public const string FILENAME_LABEL = "Player";
    /// <summary>
    /// Expands to "&lt;slot label&gt;_Player.&lt;extension&gt;". A slot label X with extension
    /// "save" gives "X_Player.save", which is then combined with SaveLoadUtils.SaveRootDir.
    /// </summary>
    private const string FILENAME_FORMAT = "{0}_" + FILENAME_LABEL + ".{1}";

    /// <summary>
    /// Fields marked SerializeThis make up the serialized payload. Renaming, retyping or removing
    /// one changes what Load_Internal must deserialize from saves already written.
    /// </summary>
    [SerializeThis]
    private ProgressionDatabase.EChapter _currentChapter;
    [SerializeThis]
    private MasterInventory _inventory;
    /// <summary>
    /// Mirrors ProgressionMgr.HiddenPlayerInventory and is kept apart from _inventory. Unlike
    /// _inventory, Init gives it an empty MasterInventory rather than null.
    /// </summary>
    [SerializeThis]
    private MasterInventory _hiddenInventory;
    [SerializeThis]
    private List<string> _eventIDsTriggered;
    [SerializeThis]
    private ItemDistributionTracker _itemDistributionTracker;
    [SerializeThis]
    private List<AbilityType> _abilities;
    /// <summary>
    /// Holds the same object ProgressionMgr exposes as CurrentPlayerSpawnSaveData, not a copy of
    /// it.
    /// </summary>
    [SerializeThis]
    private PlayerSpawnSaveData _playerSpawnSaveData;
    [SerializeThis]
    private int _hackerLevel;
    [SerializeThis]
    private uint _currency;
    [SerializeThis]
    private float _batteryPower;
    [SerializeThis]
    private double _scaledGamePlayTime;
    [SerializeThis]
    private string _equippedWeaponBaseItemID;
    [SerializeThis]
    private string _equippedCostumeID;
    [SerializeThis]
    private string _hiddenCostumeId;
    [SerializeThis]
    private Difficulty _difficulty;
    [SerializeThis]
    private bool _gamepadMode;
    [SerializeThis]
    private bool _autoswitchEnabled;
    [SerializeThis]
    private CamSwitchMethod _camSwitchMethod;
    [SerializeThis]
    private ScreenScalingMode _textDisplayMode;

    public ProgressionDatabase.EChapter CurrentChapter
    {
        get { return _currentChapter; }
    }

    public MasterInventory Inventory
    {
        get { return _inventory; }
    }

    public MasterInventory HiddenInventory
    {
        get { return _hiddenInventory; }
    }

    public List<string> EventIDsTriggered
    {
        get { return _eventIDsTriggered; }
    }

    public ItemDistributionTracker ItemDistributionTracker
    {
        get { return _itemDistributionTracker; }
    }

    public List<AbilityType> AbilitiesUnlocked
    {
        get { return _abilities; }
    }

    public PlayerSpawnSaveData PlayerSpawnSaveData
    {
        get { return _playerSpawnSaveData; }
    }

    public int HackerLevel
    {
        get { return _hackerLevel; }
    }

    public uint Currency
    {
        get { return _currency; }
    }

    public float BatteryPower
    {
        get { return _batteryPower; }
    }

    public double ScaledGamePlayTime
    {
        get { return _scaledGamePlayTime; }
    }

    public Difficulty Difficulty
    {
        get { return _difficulty; }
    }

    public bool GamepadMode
    {
        get { return _gamepadMode; }
    }

    public bool AutoswitchEnabled
    {
        get { return _autoswitchEnabled; }
    }

    public CamSwitchMethod CamSwitchMethod
    {
        get { return _camSwitchMethod; }
    }

    public ScreenScalingMode TextDisplayMode
    {
        get { return _textDisplayMode; }
    }

    public PlayerSaveData()
    {        
        Init();
    }

    /// <summary>
    /// Resets every section to its defaults. In a fresh instance _inventory, _abilities,
    /// _eventIDsTriggered and _playerSpawnSaveData stay null. _itemDistributionTracker also stays
    /// null, because InitRandomizedData only clears an existing tracker.
    /// </summary>
    public void Init()
    {
        InitProgressionData();
        InitRandomizedData();
        InitCurrency();
        InitInventory();
        InitNetworkModeData();
        InitNetworkAbilities();
        InitOptions();
    }

    /// <summary>
    /// Snapshot caching. 
    /// Make a snapshot of the setting data in ProgressionMgr (current game progress, triggered events, abilities)
    /// Make a snapshot of the setting data in MasterInventory (inventory, equipped weapon)
    /// Make a snapshot of the setting data in NetworkMode (hacker level, battery level) 
    /// </summary>
    public bool CacheLiveStateSnapshot()
    {
        // The first step assigns and each later step uses &=, so every step still runs after a
        // failure while the overall result stays false. If the currency step fails, the six steps
        // after it still execute, and each of their Debug.Assert calls also fires because success
        // is already false.
        bool success = false;

        success = CacheLiveStateSnapshot_ProgressionData();
        Debug.Assert(success);

        success &= CacheLiveStateSnapshot_RandomizedData();
        Debug.Assert(success);

        success &= CacheLiveStateSnapshot_Currency();
        Debug.Assert(success);

        success &= CacheLiveStateSnapshot_Inventory();
        Debug.Assert(success);

        // The costume step sits in the same chain as the snapshot steps, and
        // CopyToLiveState_Costume is its restore counterpart.
        success &= CacheLiveState_Costume();
        Debug.Assert(success);

        success &= CacheLiveStateSnapshot_HiddenInventory();
        Debug.Assert(success);

        success &= CacheLiveStateSnapshot_NetworkModeData();
        Debug.Assert(success);

        success &= CacheLiveStateSnapshot_NetworkAbilities();
        Debug.Assert(success);

        success &= CacheLiveStateSnapshot_Options();
        Debug.Assert(success);

        return success;
    }

    /// <summary>
    /// Copy caching.
    /// Maintain a separate snapshot of player data, so we don't accidentally overwrite possible save/load data in the ProgressionMgr
    /// If when copying cached data we do not complete the level, the player should not have collected items, triggered triggers, or used abilities
    /// </summary>
    public bool CopyToLiveState()
    {
        // Sections are restored in the same order they are cached. Progression data goes first
        // because it starts with ResetProgressionData on the live manager. A missing singleton
        // makes the matching step return false without stopping the later ones.
        bool success = false;

        success = CopyToLiveState_ProgressionData();
        Debug.Assert(success);

        success &= CopyToLiveState_RandomizedData();
        Debug.Assert(success);

        success &= CopyToLiveState_Currency();
        Debug.Assert(success);

        success &= CopyToLiveState_Inventory();
        Debug.Assert(success);

        success &= CopyToLiveState_Costume();
        Debug.Assert(success);

        success &= CopyToLiveState_HiddenInventory();
        Debug.Assert(success);

        success &= CopyToLiveState_NetworkModeData();
        Debug.Assert(success);

        success &= CopyToLiveState_NetworkAbilities();
        Debug.Assert(success);

        success &= CopyToLiveState_Options();
        Debug.Assert(success);

        return success;
    }

    /// <summary>
    /// Key methods to update the progression data and options of the player, without restoring inventory, abilities or network mode data.
    /// </summary>
    /// <returns></returns>
    public bool CopyToLiveState_ImportantUserProfileData()
    {
        bool success = false;

        // Uses the same restore steps as CopyToLiveState, so live progression is still reset and
        // rebuilt from the snapshot.
        success = CopyToLiveState_ProgressionData();
        Debug.Assert(success);

        success &= CopyToLiveState_Options();
        Debug.Assert(success);

        return success;
    }

    #region NETWORK MODE
    void InitNetworkModeData()
    {
        _hackerLevel = 0;
        _batteryPower = 0f;
    }

    bool CacheLiveStateSnapshot_NetworkModeData()
    {
        bool success = false;

        // With no NetworkMode instance the previous cached values are kept and false is returned,
        // which makes CacheLiveStateSnapshot return false.
        if (NetworkMode.Instance != null)
        {
            _hackerLevel = NetworkMode.Instance.hackerLevel;
            _batteryPower = NetworkMode.Instance.Battery;
            success = true;
        }

        return success;
    } 

    bool CopyToLiveState_NetworkModeData()
    {
        bool success = false;

        if (NetworkMode.Instance != null)
        {
            NetworkMode.Instance.SetHackerLevel(_hackerLevel);
            NetworkMode.Instance.RestoreBatteryFromSave(_batteryPower);
            success = true;
        }

        return success;
    }
    
    /// <summary>
    /// Changes only the cached value. The live NetworkMode hacker level changes only when
    /// CopyToLiveState runs next.
    /// </summary>
    public void FixHackerLevel(int newHackerLevel)
    {
        _hackerLevel = newHackerLevel;
    }
    #endregion

    #region CURRENCY
    void InitCurrency()
    {
        _currency = 0;
    }

    bool CacheLiveStateSnapshot_Currency()
    {
        bool success = false;

        if (ProgressionMgr.Instance != null)
        {
            // A missing ProgressionMgr or PlayerCurrency leaves _currency unchanged and reports
            // failure.
            Currency currency = ProgressionMgr.Instance.PlayerCurrency;
            if (currency != null)
            {
                _currency = currency.Quantity;
                success = true;
            }
        }

        return success;
    }

    bool CopyToLiveState_Currency()
    {
        bool success = false;

        if (ProgressionMgr.Instance != null)
        {
            Currency currency = ProgressionMgr.Instance.PlayerCurrency;
            if (currency != null)
            {
                // Reset runs first so the cached amount replaces the live quantity instead of
                // being added to it.
                currency.Reset();
                currency.AddCurrency(_currency, false);
                success = true;
            }
        }

        return success;
    }
    #endregion

    #region INVENTORY
    void InitInventory()
    {
        // While _inventory is null, CopyToLiveState_Inventory returns false and leaves the live
        // inventory untouched. The hidden inventory is never null after Init, so its restore can
        // succeed on a fresh instance.
        _inventory = null;
        _equippedWeaponBaseItemID = null;

        // hidden inventory
        _hiddenInventory = new MasterInventory(null, null);
    }

    bool CacheLiveStateSnapshot_Inventory()
    {
        bool success = false;

        if (ProgressionMgr.Instance != null)
        {
            MasterInventory inventory = ProgressionMgr.Instance.PlayerInventory;
            if (inventory != null)
            {
                // The snapshot is a separate MasterInventory object filled through
                // ReplaceWithInventory, not a reference to the live inventory.
                _inventory = new MasterInventory(null, null);
                _inventory.ReplaceWithInventory(inventory, false);

                // which weapon was the player using at the time of save
                _equippedWeaponBaseItemID = inventory.EquippedWeaponItem != null ? inventory.EquippedWeaponItem.BaseItem.ID : null;

                success = true;
            }
        }

        return success;
    }

    bool CacheLiveState_Costume()
    {
        bool success = false;

        if (ProgressionMgr.Instance != null)
        {
            // Stores only IDs. CopyToLiveState_Costume resolves the ID back to a costume through
            // CostumeDatabase.
            _equippedCostumeID = ProgressionMgr.Instance.CostumeWearer.CurrentCostume.ID;
            _hiddenCostumeId = ProgressionMgr.Instance.HiddenCostumeId;
            success = true;
        }

        return success;
    }

    bool CacheLiveStateSnapshot_HiddenInventory()
    {
        bool success = false;

        if (ProgressionMgr.Instance != null)
        {
            MasterInventory hiddenInventory = ProgressionMgr.Instance.HiddenPlayerInventory;
            if (hiddenInventory != null)
            {
                _hiddenInventory = new MasterInventory(null, null);
                _hiddenInventory.ReplaceWithInventory(hiddenInventory, false);

                success = true;
            }
        }

        return success;
    }

    bool CopyToLiveState_Inventory()
    {
        bool success = false;

        if (ProgressionMgr.Instance != null)
        {
            MasterInventory inventory = ProgressionMgr.Instance.PlayerInventory;
            if (inventory != null)
            {
                if (_inventory != null)
                {
                    // Items are replaced first. Weapon items are then set up, and only after that
                    // is the saved weapon equipped.
                    inventory.ReplaceWithInventory(_inventory, false);

                    List<BaseItemInstance> filteredItems;
                    // The filter can return non-weapon instances. The as-cast below skips any
                    // entry that is not a WeaponItem, and a null or empty result skips the loop.
                    inventory.GetFilteredItems(CommonItemFilters.GetWeaponItems, out filteredItems);
                    if (filteredItems != null &&
                        filteredItems.Count > 0)
                    {
                        for (int x = 0; x < filteredItems.Count; ++x)
                        {
                            WeaponItem weaponItem = filteredItems[x] as WeaponItem;
                            if (weaponItem != null)
                            {
                                weaponItem.SetupWeaponInstance();
                            }
                        }
                    }

                    // success is set before equipping and cleared if the equip fails. In that case
                    // the items have already been replaced in the live inventory.
                    success = true;

                    // equip the weapon the player was using at the time of save
                    if (!inventory.EquipItemByID(_equippedWeaponBaseItemID, true))
                    {
                        success = false;
                    }
                }
            }
        }

        return success;
    }

    bool CopyToLiveState_Costume()
    {
        bool success = false;

        if (ProgressionMgr.Instance != null)
        {
            // A cached costume that is no longer unlocked is not applied and
            // CostumeDatabase.Default is worn instead. The hidden costume ID is restored either
            // way.
            ICostume loadedCostume = CostumeDatabase.Instance.Get(_equippedCostumeID);
            if (CostumeDatabase.Instance.IsUnlocked(loadedCostume))
            {
                ProgressionMgr.Instance.CostumeWearer.CurrentCostume = loadedCostume;
            }
            else
            {
                ProgressionMgr.Instance.CostumeWearer.CurrentCostume = CostumeDatabase.Default;
            }

            ProgressionMgr.Instance.HiddenCostumeId = _hiddenCostumeId;

            success = true;
        }

        return success;
    }

    bool CopyToLiveState_HiddenInventory()
    {
        bool success = false;

        if (ProgressionMgr.Instance != null)
        {
            MasterInventory hiddenInventory = ProgressionMgr.Instance.HiddenPlayerInventory;
            if (hiddenInventory != null)
            {
                if (_hiddenInventory != null)
                {
                    // Runs only when both the live and the cached hidden inventories exist.
                    // Otherwise the live one is left as it is and false is returned.
                    hiddenInventory.ReplaceWithInventory(_hiddenInventory, false);

                    success = true;
                }
            }
        }

        return success;
    }
    #endregion

    #region ABILITIES
    void InitNetworkAbilities()
    {
        // Clearing before nulling also empties the list for any caller still holding it from
        // AbilitiesUnlocked.
        if (_abilities != null)
        {
            _abilities.Clear();
        }
        _abilities = null;
    }

    bool CacheLiveStateSnapshot_NetworkAbilities()
    {
        bool success = false;

        if (AbilityManager.Instance != null)
        {
            // Each snapshot builds a new list, so lists handed out earlier by AbilitiesUnlocked
            // keep their old contents.
            _abilities = new List<AbilityType>();
            for (int i = 0, len = AbilityManager.Instance.AllAbilities.Length; i < len; ++i)
            {
                Ability ability = AbilityManager.Instance.AllAbilities[i];
                // Only non-null, unlocked abilities are recorded, by type. If AllAbilities has
                // three entries, the second null and the third locked, one type is stored.
                if (ability != null && ability.Unlocked)
                {
                    _abilities.Add(ability.AbilityType);
                }
            }
            success = true;
        }
        else
        {
            // Unlike the other sections, a missing manager here is also logged as an error.
            Debug.LogError("[PlayerSaveData] CacheNetworkAbilities - Couldn't retrieve Player Abilities.");
        }

        return success;
    }

    bool CopyToLiveState_NetworkAbilities()
    {
        bool success = false;

        if (AbilityManager.Instance != null)
        {
            // Locking everything first makes the live unlocked set match the snapshot. Abilities
            // unlocked after the snapshot was taken are locked again.
            AbilityManager.Instance.LockAllAbilities();
            AbilityManager.Instance.UnlockAbilities(_abilities);
            success = true;
        }

        return success;
    }
    #endregion

    #region RANDOMIZATION
    void InitRandomizedData()
    {
        // Keeps the existing tracker object and only empties it, so a null tracker stays null.
        if (_itemDistributionTracker != null)
        {
            _itemDistributionTracker.Clear();
        }
    }

    bool CacheLiveStateSnapshot_RandomizedData()
    {
        bool success = false;

        ProgressionMgr progressionMgr = ProgressionMgr.Instance;
        if (progressionMgr != null &&
            progressionMgr.ItemDistributionTracker != null)
        {
            // Stores a new ItemDistributionTracker built from the live one instead of sharing the
            // live object.
            _itemDistributionTracker = new ItemDistributionTracker(progressionMgr.ItemDistributionTracker);
            success = true;
        }

        return success;
    }

    bool CopyToLiveState_RandomizedData()
    {
        bool success = false;

        ProgressionMgr progressionMgr = ProgressionMgr.Instance;
        if (progressionMgr != null)
        {
            // The live manager also gets a new tracker built from the snapshot, so the cached one
            // is never handed over and can be restored again.
            progressionMgr.ItemDistributionTracker = new ItemDistributionTracker(_itemDistributionTracker);
            success = true;
        }

        return success;
    }
    #endregion

    #region PROGRESSION DATA
    void InitProgressionData()
    {
        if (_eventIDsTriggered != null)
        {
            _eventIDsTriggered.Clear();
        }
        // A null list makes CopyToLiveState_ProgressionData mark no events as triggered.
        _eventIDsTriggered = null;

        ResetPlayerSpawnData();

        // Global is the chapter a reset snapshot holds until PrepForNewChapter or a cache sets
        // another.
        _currentChapter = ProgressionDatabase.EChapter.Global;
        _scaledGamePlayTime = 0;
    }

    public void ResetPlayerSpawnData()
    {
        _playerSpawnSaveData = null;
    }

    /// <summary>
    /// Changes only the cached chapter. The live manager picks it up on the next CopyToLiveState or
    /// CopyToLiveState_ImportantUserProfileData.
    /// </summary>
    public void PrepForNewChapter(ProgressionDatabase.EChapter chapter)
    {
        _currentChapter = chapter;
    }

    bool CacheLiveStateSnapshot_ProgressionData()
    {
        bool success = false;

        ProgressionMgr progressionMgr = ProgressionMgr.Instance;
        if (progressionMgr != null)
        {
            _currentChapter = progressionMgr.CurrentChapter;

            // Only the dictionary keys (event ID strings) are stored. The ProgressionEventID
            // values are dropped and rebuilt on restore through SetEventIDToTriggered.
            Dictionary<string, ProgressionEventID>.KeyCollection loadedTriggeredEventIDs = progressionMgr.EventIDsTriggered.Keys;
            int loadedTriggeredEventCount = ProgressionMgr.Instance.EventIDsTriggered.Count;
            // Presized to the live count so the list does not grow while the keys are copied.
            _eventIDsTriggered = new List<string>(loadedTriggeredEventCount);
            foreach (string eventID in loadedTriggeredEventIDs)
            {
                _eventIDsTriggered.Add(eventID);
            }

            _playerSpawnSaveData = progressionMgr.CurrentPlayerSpawnSaveData;

            _scaledGamePlayTime = progressionMgr.ScaledGamePlayTime;

            success = true;
        }

        return success;
    }

    bool CopyToLiveState_ProgressionData()
    {
        bool success = false;

        ProgressionMgr progressionMgr = ProgressionMgr.Instance;
        if (progressionMgr != null)
        {
            // Resetting first clears events triggered since the snapshot. Only the cached event
            // IDs are triggered again below.
            progressionMgr.ResetProgressionData();

            progressionMgr.SetCurrentChapter(_currentChapter);

            if (_eventIDsTriggered != null)
            {
                for (int i = 0; i < _eventIDsTriggered.Count; ++i)
                {
                    progressionMgr.SetEventIDToTriggered(_eventIDsTriggered[i]);
                }
            }

            // Passed as is, including null after ResetPlayerSpawnData or Init.
            progressionMgr.RestorePlayerSpawnSaveDataFromSave(_playerSpawnSaveData);

            progressionMgr.ScaledGamePlayTime = _scaledGamePlayTime;

            success = true;
        }

        return success;
    }
    #endregion

    #region OPTIONS
    private void InitOptions()
    {
        _difficulty = Difficulty.Normal;
        _autoswitchEnabled = true;
        // Gamepad mode defaults on only for PS4. Text display is TV on PS4 or mobile and Monitor
        // on any other platform, so a desktop build starts with gamepad off and Monitor scaling.
        _gamepadMode = BuildPlatformUtil.GetPlatform() == BuildPlatform.PS4 ? true : false;
        _textDisplayMode = BuildPlatformUtil.GetPlatform() == BuildPlatform.PS4 || BuildPlatformUtil.IsMobilePlatform() ?
            ScreenScalingMode.TV : ScreenScalingMode.Monitor;
        _camSwitchMethod = CamSwitchMethod.BlendWorldHeading;
    }

    /// <summary>
    /// Returns true in every case, so options never turn the combined result false.
    /// </summary>
    bool CacheLiveStateSnapshot_Options()
    {
        // The casts between DifficultySetting and Difficulty map by numeric value, so both enums
        // must keep matching underlying values.
        _difficulty = (Difficulty)(InGameOptions.Instance.DifficultySetting);        
        _gamepadMode = InGameOptions.Instance.GamepadMode;
        _autoswitchEnabled = InGameOptions.Instance.AutoswitchEnabled;
        _camSwitchMethod = InGameOptions.Instance.CamSwitchMethod;

        _textDisplayMode = InGameOptions.Instance.ScreenScalingMode;

        return true;
    }

    /// <summary>
    /// Restores difficulty, autoswitch, camera switch and text display. The cached gamepad mode is
    /// not written back to InGameOptions here.
    /// </summary>
    bool CopyToLiveState_Options()
    {
        // difficulty setting
        InGameOptions.Instance.SetDifficulty((DifficultySetting)_difficulty);

        // autoswitch setting
        InGameOptions.Instance.AutoswitchEnabled = _autoswitchEnabled;

        // cam switch setting
        InGameOptions.Instance.CamSwitchMethod = _camSwitchMethod;

        // text display option
        InGameOptions.Instance.ScreenScalingMode = _textDisplayMode;

        return true;
    }

    public void PrepForDifficulty(Difficulty difficulty)
    {
        _difficulty = difficulty;
    }

    /// <summary>
    /// Sets gamepad mode and puts autoswitch, camera switch and text display back to the
    /// InitOptions defaults. Difficulty is left unchanged.
    /// </summary>
    public void PrepForGamepadMode(bool gamepadMode)
    {
        _gamepadMode = gamepadMode;
        _autoswitchEnabled = true;
        _camSwitchMethod = CamSwitchMethod.BlendWorldHeading;
        _textDisplayMode = BuildPlatformUtil.GetPlatform() == BuildPlatform.PS4 || BuildPlatformUtil.IsMobilePlatform() ?
            ScreenScalingMode.TV : ScreenScalingMode.Monitor;
    }
    #endregion

    #region Serializer
    public static string GetCurrentSaveFilePath()
    {
        // Uses the slot label of the user currently active in SaveLoadMgr. The overload below
        // takes an explicit slot index instead.
        return Path.Combine(SaveLoadUtils.SaveRootDir, string.Format(FILENAME_FORMAT, GlobalSingletonWrapper<SaveLoadMgr>.Instance.GetCurrentUserSlotLabel(), "save"));
    }

    public static string GetCurrentSaveFilePath(uint slot)
    {
        return Path.Combine(SaveLoadUtils.SaveRootDir, string.Format(FILENAME_FORMAT, SaveLoadMgr.GetUserSlotLabel(slot), "save"));
    }

    public static bool HasStoredSaveData(ES2Reader reader)
    {
        if (reader != null)
        {
            return reader.TagExists("PLAYER_SAVE");
        }
        else
        {
            return ES2.Exists(GetCurrentSaveFilePath());
        }
    }

    /// <summary>
    /// When a reader is given, userSlotIndex is not used. The check is only whether that stream
    /// holds the "PLAYER_SAVE" tag.
    /// </summary>
    public static bool HasStoredSaveData(uint userSlotIndex, ES2Reader reader)
    {
        if (reader != null)
        {
            return reader.TagExists("PLAYER_SAVE");
        }
        else
        {
            return ES2.Exists(GetCurrentSaveFilePath(userSlotIndex));
        }
    }

    public void Save(ES2Writer writer)
    {
        Save_Internal(GetCurrentSaveFilePath(), writer);
    }

    public void Save(uint userSlotIndex, ES2Writer writer)
    {
        Save_Internal(GetCurrentSaveFilePath(userSlotIndex), writer);
    }

    void Save_Internal(string filePath, ES2Writer writer)
    {
        // The serialized bytes are Base64 encoded so they can be stored as a string. Load_Internal
        // reverses both steps.
        string dataAs64 = Convert.ToBase64String(UnitySerializer.Serialize(this));
        if (writer != null)
        {
            writer.Write<string>(dataAs64, "PLAYER_SAVE");
        }
        else
        {
            ES2.Save(dataAs64, filePath);
        }
    }

    /// <summary>
    /// Save a string that was exported for debug purposes (used for automated logic)
    /// </summary>
    /// <param name="rawDataString"></param>
    /// <param name="writer"></param>
    public static void Save_RawDataString_Debug(string rawDataString, ES2Writer writer)
    {
        // The string is stored without encoding, so it must already be the Base64 form
        // Load_Internal expects.
        if (writer != null)
        {
            writer.Write<string>(rawDataString, "PLAYER_SAVE");
        }
        else
        {
            ES2.Save(rawDataString, GetCurrentSaveFilePath());
        }
    }

    /// <summary>
    /// Saves raw data ES2 auto-generated (we need a save tag to be passed along as long as we're stil game struct)
    /// </summary>
    /// <param name="rawData"></param>
    public static void Save_RawData_Debug(byte[] rawData, ES2Writer writer)
    {
        // Raw bytes can only go to the per-file path. A shared-stream writer is rejected with an
        // exception.
        if (writer != null)
        {
            throw new System.NotImplementedException("Platforms that save to a single stream cannot import PlayerSaveData in this format.");
        }
        else
        {
            ES2.SaveRaw(rawData, GetCurrentSaveFilePath());
        }
    }

    public static PlayerSaveData Load(ES2Reader reader)
    {
        return Load_Internal(GetCurrentSaveFilePath(), reader);
    }

    public static PlayerSaveData Load(uint userSlotIndex, ES2Reader reader)
    {
        return Load_Internal(GetCurrentSaveFilePath(userSlotIndex), reader);
    }

    /// <summary>
    /// Takes the tag from the reader when one is given and the file path otherwise. Callers should
    /// check HasStoredSaveData first.
    /// </summary>
    static PlayerSaveData Load_Internal(string filePath, ES2Reader reader)
    {
        string dataAs64 = string.Empty;

        if (reader != null)
        {
            dataAs64 = reader.Read<string>("PLAYER_SAVE");
        }
        else
        {
            dataAs64 = ES2.Load<string>(filePath);
        }

        // Convert.FromBase64String throws FormatException for text that is not valid Base64 and
        // ArgumentNullException for null.
        byte[] dataAs = Convert.FromBase64String(dataAs64);
        return UnitySerializer.Deserialize<PlayerSaveData>(dataAs);
    }

    /// <summary>
    /// Loads raw data that has been exported for debug purposes (used for automated logic)
    /// </summary>
    /// <returns></returns>
    public static string Load_RawDataString_Debug(ES2Reader reader)
    {
        // Returns string.Empty when nothing is stored, rather than attempting a read.
        if (HasStoredSaveData(reader))
        {
            if (reader != null)
            {
                return reader.Read<string>("PLAYER_SAVE");
            }
            else
            {
                return ES2.Load<string>(GetCurrentSaveFilePath());
            }
        }
        else
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// Delete the player save data tied to the specified slot
    /// </summary>
    /// <param name="userSlotIndex"></param>
    public static void Delete(uint userSlotIndex, ES2Writer writer)
    {
        string filePath = GetCurrentSaveFilePath(userSlotIndex);

        // If we are writing to a single stream, only clear the player save tag
        if (writer != null)
        {
            // In the shared stream only the tag is removed, and userSlotIndex is not used. The
            // file branch deletes the whole slot file if it exists.
            writer.Delete("PLAYER_SAVE");
        }
        else
        {
            // Delete file at path
            if (ES2.Exists(filePath))
            {
                ES2.Delete(filePath);
            }
        }
    }

    /// <summary>
    /// Copies the file bytes as is, with no deserialization, and works only on per-slot files, not
    /// on a shared ES2 stream. Any existing destination file is deleted before the raw write.
    /// </summary>
    public static void Copy(uint srcSlot, uint dstSlot)
    {
        string srcFilePath = GetCurrentSaveFilePath(srcSlot);
        string dstFilePath = GetCurrentSaveFilePath(dstSlot);

        if (ES2.Exists(dstFilePath))
        {
            ES2.Delete(dstFilePath);
        }

        ES2.SaveRaw(ES2.LoadRaw(srcFilePath), dstFilePath);
    }

    /// <summary>
    /// Attempt to convert old (V1) PlayerSaveData stored in PlayerPrefs to new format (V2) stored in a save file.
    /// </summary>
    /// <param name="userSlotIndex">Slot of data to import</param>
    /// <param name="deleteSourceSaveData">Flag for deleting the V1 data once we have converted it</param>
    /// <returns>True if the conversion is successful</returns>
    public static bool AttemptToConvert_V1_to_V2(uint userSlotIndex, bool deleteSourceSaveData)
    {
        bool success = false;

        // Conversion is attempted only when the PlayerPrefs key for the slot holds a non-empty
        // string. The source is deleted only after a successful conversion and only if requested.
        if (PlayerSaveDataSerializer_PlayerPrefs.HasResumableSaveData(userSlotIndex))
        {
            success = Convert_V1_to_V2(userSlotIndex);

            if (success && deleteSourceSaveData)
            {
                PlayerSaveDataSerializer_PlayerPrefs.Delete(userSlotIndex);
            }
        }
        else
        {
            success = false;
        }

        return success;
    }

    static bool Convert_V1_to_V2(uint userSlotIndex)
    {
        bool success = false;

        PlayerSaveData playerSaveData = PlayerSaveDataSerializer_PlayerPrefs.Load(userSlotIndex);
        if (playerSaveData != null)
        {
            // The writer from SaveLoadMgr is used for the save and then passed to
            // ProcessSaveWriter before the using block disposes it.
            using (ES2Writer writer = GlobalSingletonWrapper<SaveLoadMgr>.Instance.GetSaveWriter())
            {
                playerSaveData.Save(userSlotIndex, writer);
                GlobalSingletonWrapper<SaveLoadMgr>.Instance.ProcessSaveWriter(writer);
            }
            success = true;
        }
        else
        {
            Debug.LogError("[PlayerSaveData] Convert_V1_to_V2 - Couldn't load PlayerSaveData at slot '" + userSlotIndex + "'");
            success = false;
        }

        return success;
    }

    /// <summary>
    /// Update the timestamp attached to the save file on disk
    /// </summary>
    /// <param name="userSlotIndex"></param>
    public static void UpdateLastSaveGameTimeStamp(uint userSlotIndex)
    {
        // uint.MaxValue acts as a sentinel meaning the current user slot instead of a numbered
        // one.
        string path = userSlotIndex == uint.MaxValue ?
                        GetCurrentSaveFilePath() :
                        GetCurrentSaveFilePath(userSlotIndex);

        SaveLoadUtils.UpdateSaveFileTimestamp(path);
    }
    #endregion
}

/// <summary>
/// Reads and deletes player data kept in iCloudPlayerPrefs as a Base64 string under a key built
/// from the slot label. With label X the key is "X__RESUME__PlayerSaveData".
/// </summary>
public static class PlayerSaveDataSerializer_PlayerPrefs
{
    public static string GetSaveDataKey()
    {
        const string PlayerSaveDataKeySuffix = "__RESUME__PlayerSaveData";
        return GlobalSingletonWrapper<SaveLoadMgr>.Instance.GetCurrentUserSlotLabel() + PlayerSaveDataKeySuffix;
    }

    static string GetSaveDataKey(uint slotIndex)
    {
        const string PlayerSaveDataKeySuffix = "__RESUME__PlayerSaveData";
        return SaveLoadMgr.GetUserSlotLabel(slotIndex) + PlayerSaveDataKeySuffix;
    }

    public static bool HasResumableSaveData()
    {
        // A missing or empty string counts as no data, which matches how Delete clears a slot.
        return !String.IsNullOrEmpty(iCloudPlayerPrefs.GetString(GetSaveDataKey()));
    }

    public static bool HasResumableSaveData(uint userSlotIndex)
    {
        return !String.IsNullOrEmpty(iCloudPlayerPrefs.GetString(GetSaveDataKey(userSlotIndex)));
    }

    public static PlayerSaveData Load()
    {
        return Load_Internal(GetSaveDataKey());
    }

    public static PlayerSaveData Load(uint userSlotIndex)
    {
        return Load_Internal(GetSaveDataKey(userSlotIndex));
    }

    static PlayerSaveData Load_Internal(string playerPrefsKey)
    {
        PlayerSaveData playerSaveData;
        string serializedPlayerSaveData = iCloudPlayerPrefs.GetString(playerPrefsKey);

        if (!String.IsNullOrEmpty(serializedPlayerSaveData))
        {
            // The as-cast gives null if the deserialized object is not a PlayerSaveData, and
            // Convert_V1_to_V2 treats that as a failed load.
            playerSaveData = UnitySerializer.Deserialize(Convert.FromBase64String(serializedPlayerSaveData)) as PlayerSaveData;
        }
        else
        {
            playerSaveData = null;
        }

        return playerSaveData;
    }

    public static void Delete(uint userSlotIndex)
    {
        // Writes an empty string instead of removing the key, and HasResumableSaveData treats that
        // as absent. Save then persists the change.
        iCloudPlayerPrefs.SetString(GetSaveDataKey(userSlotIndex), String.Empty);
        iCloudPlayerPrefs.Save();
    }

    /// <summary>
    /// V1 of PlayerSaveData was saved in PlayerPrefs (we need to convert to V2, because there's a size limit)
    /// </summary>
    /// <param name="playerSaveData"></param>
    [System.ObsoleteAttribute]
    public static void Deprecated_Save(PlayerSaveData playerSaveData)
    {
        // Always writes to the current user slot key, and the Obsolete attribute makes the
        // compiler warn at every call site.
        iCloudPlayerPrefs.SetString(GetSaveDataKey(), Convert.ToBase64String(UnitySerializer.Serialize(playerSaveData)));
        iCloudPlayerPrefs.Save();
    }
}
