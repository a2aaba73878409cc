/*
 * Wraps the Amazon GameCircle plugin behind one static API for sign-in, achievements, leaderboards
 * and Whispersync cloud data. Initialize or InitAndWaitForReady starts the client, and two
 * handlers record whether it became ready or unavailable. Nearly every other call first checks
 * AGSClient.IsServiceReady and quietly does nothing, or returns an empty value, when the service
 * is not up. Cloud values are kept as developer strings in a root game-data map that can hold maps
 * nested up to two levels deep. Conflicts and first syncs reach callers through two static events,
 * and callers can then settle them with ResolveConflict.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class AmazonGameCircleBridge
{
    /// <summary>
    /// These three flags are passed to AGSClient.Init and choose which GameCircle features the
    /// client starts.
    /// </summary>
    private const bool USES_LEADERBOARDS = true;
    private const bool USES_ACHIEVEMENTS = true;
    private const bool USES_WISPERSYNC = true;

    public enum EInitializationStatus
    {
        Uninitialized,
        InitializationRequested,
        Ready,
        Unavailable
    }

    /// <summary>
    /// Starts as Uninitialized, becomes InitializationRequested in Initialize, and then Ready or
    /// Unavailable when the matching AGSClient event fires.
    /// </summary>
    private static EInitializationStatus initializationStatus;

    public static EInitializationStatus InitializationStatus
    {
        get => initializationStatus;
    }

    public static string playerAlias { get; private set; }



    /// <summary>
    /// Raised both when new cloud data arrives and when local data is uploaded, so a subscriber may
    /// find no string actually in conflict.
    /// </summary>
    public static event Action OnPotentialConflictEvent;
    public static event Action OnFirstSynchronizeEvent;

    public static void Initialize()
    {
        //don't try to initialize when in the Editor
        if (Application.isEditor)
        {
            return;
        }

        // A GameCircleManager component has to exist in the scene, so one is created on a new
        // GameObject when none is found.
        GameCircleManager _gameCircleManager = GameObject.FindObjectOfType<GameCircleManager>();
        if (_gameCircleManager == null)
        {
            GameObject _ = new GameObject();
            _gameCircleManager = _.AddComponent<GameCircleManager>();
        }

        // The handlers are subscribed before Init so a ready or not-ready event raised during Init
        // is not missed.
        initializationStatus = EInitializationStatus.InitializationRequested;
        SubscribeToGameCircleInitializationEvents();
        // Pop-ups stay off while initializing and are turned back on in ServiceReadyHandler.
        AGSClient.SetPopUpEnabled(false);
        AGSClient.Init(USES_LEADERBOARDS, USES_ACHIEVEMENTS, USES_WISPERSYNC);
    }

    /// <summary>
    /// Use when you want to wait for inialization to be ready before
    /// calling anything else on AmazonGameCircleBridge
    /// </summary>
    public static IEnumerator InitAndWaitForReady()
    {
        //don't try to initialize when in the Editor
        if (Application.isEditor)
        {
            yield break;
        }

        //start init
        Initialize();

        //watch for timeout
        float startTime = Time.realtimeSinceStartup;

        //spin while init finishes
        while (!IsServiceReady())
        {
            // The timeout uses realtimeSinceStartup, which ignores Time.timeScale, so a paused
            // game still times out after 10 seconds. On timeout or failure the loop just ends, so
            // callers should check IsServiceReady afterwards.
            if (Time.realtimeSinceStartup - startTime > 10)
            {
                Debug.LogError("[AmazonGameCircle] - Asynchronous Initialization timed out!");
                break;
            }

            if (initializationStatus == EInitializationStatus.Unavailable)
            {
                Debug.LogError("[AmazonGameCircle] - Error during Initialization");
                break;
            }

            // Waits one frame between polls.
            yield return null;
        }
    }

    /// <summary>
    /// The ready checks in this class ask the plugin directly instead of reading
    /// initializationStatus.
    /// </summary>
    public static bool IsServiceReady()
    {
        return AGSClient.IsServiceReady();
    }

    public static void ShowGameCircleOverlay()
    {
        AGSClient.ShowGameCircleOverlay();
    }

    public static void ShowSignInPage()
    {
        AGSClient.ShowSignInPage();
    }

    private static void SubscribeToGameCircleInitializationEvents()
    {
        AGSClient.ServiceReadyEvent += ServiceReadyHandler;
        AGSClient.ServiceNotReadyEvent += ServiceNotReadyHandler;
    }

    private static void UnsubscribeFromGameCircleInitializationEvents()
    {
        AGSClient.ServiceReadyEvent -= ServiceReadyHandler;
        AGSClient.ServiceNotReadyEvent -= ServiceNotReadyHandler;
    }
    #region LEADERBOARDS_A_ACHIEVEMENTS 

    /// <summary>
    /// percentComplete defaults to 100, which unlocks the achievement outright. An index with no
    /// configured ID gives an empty string, and the call then does nothing.
    /// </summary>
    public static void UnlockAchievement(int achievementIndex, float percentComplete = 100)
    {
        if (!IsServiceReady())
        {
            return;
        }

        string id = AmazonGameCircleIDsList.instance.getAchievementID(achievementIndex);

        if (string.IsNullOrEmpty(id))
        {
            return;
        }

        // The completion handler is added on every call and removes itself when it runs, so each
        // response clears one subscription.
        AGSAchievementsClient.UpdateAchievementCompleted += HandleUpdateAchievementCompleted;

        AGSAchievementsClient.UpdateAchievementProgress(id, percentComplete, 0);
    }

    public static void SubmitScore(AmazonGameCircleIDsList.LeaderboardNames leaderboard, long value)
    {
        if (!IsServiceReady())
        {
            return;
        }

        AGSLeaderboardsClient.SubmitScoreCompleted += HandleSubmitScoreCompleted;

        // The value is divided by 60 using integer division, so 3600 becomes 60 and 119 becomes 1.
        AGSLeaderboardsClient.SubmitScore(AmazonGameCircleIDsList.instance.getLeaderboardID(leaderboard), value / 60, 0); // Game Circle works with seconds, not frames
    }
    #endregion
    #region WHISPER_SYNC

    #region Setters

    /// <summary>
    /// Store a string in Amazon Cloud
    /// </summary>
    /// <param name="key"></param>
    /// <param name="value"></param>
    /// <param name="firstNestedMap"></param>
    /// <param name="secondNestedMap"></param>
    public static void SetString(string key, string value, string firstNestedMap = "", string secondNestedMap = "")
    {
        // Every setter passes its value to SetValue, which stores it as its ToString text.
        SetValue(key, value, firstNestedMap, secondNestedMap);
    }

    /// <summary>
    /// Store an int in Amazon Cloud
    /// </summary>
    /// <param name="key"></param>
    /// <param name="value"></param>
    /// <param name="firstNestedMap"></param>
    /// <param name="secondNestedMap"></param>
    public static void SetInt(string key, int value, string firstNestedMap = "", string secondNestedMap = "")
    {
        SetValue(key, value, firstNestedMap, secondNestedMap);
    }

    /// <summary>
    /// Store a float in Amazon cloud
    /// </summary>
    /// <param name="key"></param>
    /// <param name="value"></param>
    /// <param name="firstNestedMap"></param>
    /// <param name="secondNestedMap"></param>
    public static void SetFloat(string key, float value, string firstNestedMap = "", string secondNestedMap = "")
    {
        SetValue(key, value, firstNestedMap, secondNestedMap);
    }

    /// <summary>
    /// Writes value.ToString() into the developer string at key inside the map chosen by the
    /// nested-map names. An empty key or a service that is not ready drops the write.
    /// </summary>
    private static void SetValue<T>(string key, T value, string firstNestedMap = "", string secondNestedMap = "")
    {
        if (!IsServiceReady() || String.IsNullOrEmpty(key))
        {
            return;
        }

        // GetMap hands back a map the caller owns, so the using block disposes it once the write
        // is done.
        using (AGSGameDataMap _gameDataMap = GetMap(firstNestedMap, secondNestedMap))
        {
            using(AGSSyncableDeveloperString _value = _gameDataMap.getDeveloperString(key))
            {
                _value.setValue(value.ToString());
            }
        }
    }

    #endregion
    #region Getters

    /// <summary>
    /// Get a string stored in cloud at specificed key
    /// </summary>
    /// <param name="key"></param>
    /// <param name="firstNestedMap"></param>
    /// <param name="secondNestedMap"></param>
    /// <returns></returns>
    public static string GetString(string key, string firstNestedMap = "", string secondNestedMap = "")
    {
        return GetValue<string>(key, firstNestedMap, secondNestedMap);
    }

    /// <summary>
    /// Get an int stored in cloud at specified keys
    /// </summary>
    /// <param name="key"></param>
    /// <param name="firstNestedMap"></param>
    /// <param name="secondNestedMap"></param>
    public static int GetInt(string key, string firstNestedMap = "", string secondNestedMap = "")
    {
        return GetValue<int>(key, firstNestedMap, secondNestedMap);
    }

    /// <summary>
    /// Get a float stored in cloud at specificied keys 
    /// </summary>
    /// <param name="key"></param>
    /// <param name="firstNestedMap"></param>
    /// <param name="secondNestedMap"></param>
    /// <returns></returns>
    public static float GetFloat(string key, string firstNestedMap = "", string secondNestedMap = "")
    {
        return GetValue<float>(key, firstNestedMap, secondNestedMap);
    }

    /// <summary>
    /// Reads the stored string and converts it to T with Convert.ChangeType, so "42" becomes 42 for
    /// int. Text that does not parse as T makes ChangeType throw.
    /// </summary>
    private static T GetValue<T>(string key, string firstNestedMap = "", string secondNestedMap = "")
    {
        string _value = string.Empty;

        if(IsServiceReady() && !String.IsNullOrEmpty(key))
        {
            _value = GetDeveloperString(key, firstNestedMap, secondNestedMap);
        }

        // A missing, deleted or unreadable value comes back as an empty string. For int and float
        // this returns default, 0, and for string it returns the empty string itself.
        if (String.IsNullOrEmpty(_value) && typeof(T) != typeof(string))
        {
            return default(T);
        }

        return (T)Convert.ChangeType(_value, typeof(T));
    }

    #endregion


    /// <summary>
    /// Returns the root map when firstNestedMap is empty, the first-level map when only
    /// secondNestedMap is empty, and otherwise the second-level map. The caller must dispose
    /// whatever is returned.
    /// </summary>
    public static AGSGameDataMap GetMap(string firstNestedMap = "", string secondNestedMap = "")
    {
        if (String.IsNullOrEmpty(firstNestedMap))
        {
            return AGSWhispersyncClient.GetGameData();
        }

        // The root map is disposed here, so only the nested map that is returned stays with the
        // caller.
        using (var _gameDataMap = AGSWhispersyncClient.GetGameData())
        {
            if (String.IsNullOrEmpty(secondNestedMap))
            {
                return _gameDataMap.GetMap(firstNestedMap);
            }
            else
            {
                var _nestedMap = _gameDataMap.GetMap(firstNestedMap);
                try
                {
                    return _nestedMap.GetMap(secondNestedMap);

                }
                finally
                {
                    // The first-level map is only a step toward the second-level one, so it is
                    // disposed after the second-level map has been fetched.
                    _nestedMap?.Dispose();
                }
            }
        }
    }

    /// <summary>
    /// Lists the developer-string keys of the chosen map only. Keys of nested maps are not
    /// included, and keys that were deleted (set to empty) still show up.
    /// </summary>
    public static HashSet<string> GetAllKeys(string firstNestedMapKey = "", string secondNestedMapKey = "")
    {
        if (!IsServiceReady())
        {
            return new HashSet<string>();
        }

        HashSet<string> _keys;

        using (var _gameDataMap = GetMap(firstNestedMapKey, secondNestedMapKey))
        {
            _keys = _gameDataMap.getDeveloperStringKeys();
        }

        return _keys;
    }

    #region DeveloperStrings

    private static void SetDeveloperString(string key, string value, string firstNestedMapKey = "", string secondNestedMapKey = "")
    {
        if (!IsServiceReady() || String.IsNullOrEmpty(key))
        {
            return;
        }

        using (AGSGameDataMap _gameDataMap = GetMap(firstNestedMapKey, secondNestedMapKey))
        {
            using (AGSSyncableDeveloperString _developerString = _gameDataMap.getDeveloperString(key))
            {
                _developerString.setValue(value);
            }
        }
    }

    private static string GetDeveloperString(string key, string firstNestedMapKey = "", string secondNestedMapKey = "")
    {
        if (!IsServiceReady() || String.IsNullOrEmpty(key))
        {
            return String.Empty;
        }

        string _value;

        using (AGSGameDataMap _gameDataMap = GetMap(firstNestedMapKey, secondNestedMapKey))
        {
            // Gives the developer string's local value, which the read path treats as empty when
            // nothing has been stored.
            _value = _gameDataMap.getDeveloperString(key).getValue();
        }

        return _value;
    }


    /// <summary>
    /// A key counts as present only when its developer string is set and holds a non-empty value,
    /// so keys emptied by DeleteKey read as absent.
    /// </summary>
    public static bool HasKey(this AGSGameDataMap dataMap, string key)
    {
        if (!IsServiceReady() || String.IsNullOrEmpty(key))
        {
            return false;
        }

        bool _value;

        using (AGSSyncableDeveloperString _developerString = dataMap.getDeveloperString(key))
        {
            _value = _developerString.isSet() && !string.IsNullOrEmpty(_developerString.getValue());
        }

        return _value;
    }

    /// <summary>
    /// Opens the chosen map, checks the key on it and disposes the map.
    /// </summary>
    public static bool HasKey(string key, string firstNestedMapKey = "", string secondNestedMapKey = "")
    {
        if (!IsServiceReady() || String.IsNullOrEmpty(key))
        {
            return false;
        }

        bool _containsKey;

        using (AGSGameDataMap _map = GetMap(firstNestedMapKey, secondNestedMapKey))
        {
            _containsKey = _map.HasKey(key);
        }

        return _containsKey;
    }

    /// <summary>
    /// True when at least one developer string directly in the chosen map still holds a value.
    /// Nested maps below it are not inspected.
    /// </summary>
    public static bool HasMap(string firstNestedMapKey = "", string secondNestedMapKey = "")
    {
        if (!IsServiceReady())
        {
            return false;
        }

        using (AGSGameDataMap _map = GetMap(firstNestedMapKey, secondNestedMapKey))
        {
            foreach (string _key in _map.getDeveloperStringKeys())
            {
                if (_map.HasKey(_key))
                {
                    return true;
                }
            }
        }

        return false;
    }

    public static void DeleteKey(string key, string firstNestedMapKey = "", string secondNestedMapKey = "")
    {
        if (!IsServiceReady() || string.IsNullOrEmpty(key))
        {
            return;
        }

        using (AGSGameDataMap _map = GetMap(firstNestedMapKey, secondNestedMapKey))
        {
            DeleteKey(_map, key);
        }
    }

    /// <summary>
    /// There is no removal here: deleting means writing an empty string, which HasKey and GetValue
    /// then treat as absent.
    /// </summary>
    public static void DeleteKey(AGSGameDataMap map, string key)
    {
        if (!IsServiceReady() || string.IsNullOrEmpty(key))
        {
            return;
        }

        using (AGSSyncableDeveloperString _developerString = map.getDeveloperString(key))
        {
            _developerString.setValue(string.Empty);
        }
    }

    /// <summary>
    /// Empties every developer string in the chosen map and in all maps nested below it.
    /// </summary>
    public static void DeleteMap(string firstNestedMapKey = "", string secondNestedMapKey = "")
    {
        if (!IsServiceReady())
        {
            return;
        }

        using (AGSGameDataMap _map = GetMap(firstNestedMapKey, secondNestedMapKey))
        {
            DeleteAll(_map);
        }
    }

    /// <summary>
    /// Clears this map's own strings first and then recurses into each nested map, disposing each
    /// child after its own subtree is done.
    /// </summary>
    public static void DeleteAll(AGSGameDataMap dataMap)
    {
        if (!IsServiceReady())
        {
            return;
        }

        foreach (string _key in dataMap.getDeveloperStringKeys())
        {
            DeleteKey(dataMap, _key);
        }

        foreach (string _firstNestedMapKey in dataMap.GetMapKeys())
        {
            using (AGSGameDataMap _firstNestedMap = dataMap.GetMap(_firstNestedMapKey))
            {
                DeleteAll(_firstNestedMap);
            }
        }
    }

    /// <summary>
    /// The nuclear option
    /// </summary>
    public static void DeleteAll()
    {
        if (!IsServiceReady())
        {
            return;
        }

        // Starts at the root map so the whole game-data tree is emptied, then synchronizes so the
        // cleared values are sent to the cloud.
        using (AGSGameDataMap _gameDataMap = AGSWhispersyncClient.GetGameData())
        {
            DeleteAll(_gameDataMap);
        }

        Synchronize();
    }

    #endregion

    #region Cloud Sync

    /// <summary>
    /// Asks Whispersync to sync local and cloud data, and does nothing while the service is not
    /// ready.
    /// </summary>
    public static void Synchronize()
    {
        if (!IsServiceReady())
        {
            return;
        }

        AGSWhispersyncClient.Synchronize();
    }

    /// <summary>
    /// Walks the map tree depth-first. Only strings flagged as in conflict are touched.
    /// </summary>
    public static void ResolveConflict(AGSGameDataMap dataMap, bool useCloud)
    {
        if (!IsServiceReady())
        {
            return;
        }

        foreach (string _key in dataMap.getDeveloperStringKeys())
        {
            using (AGSSyncableDeveloperString _developerString = dataMap.getDeveloperString(_key))
            {
                if (_developerString.inConflict())
                {
                    // useCloud true adopts the cloud value, and false writes the local value back.
                    // In both cases the string is then marked resolved.
                    string _value = useCloud ? _developerString.getCloudValue() : _developerString.getValue();
                    _developerString.setValue(_value);
                    _developerString.markAsResolved();
                }
            }
        }

        foreach (string firstNestedMapKey in dataMap.GetMapKeys())
        {
            using (AGSGameDataMap _firstNestedMap = dataMap.GetMap(firstNestedMapKey))
            {
                ResolveConflict(_firstNestedMap, useCloud);
            }
        }
    }

    /// <summary>
    /// Resolves conflicts across the whole game-data tree, starting from the root map.
    /// </summary>
    public static void ResolveConflict(bool useCloud)
    {
        if (!IsServiceReady())
        {
            return;
        }

        using (AGSGameDataMap _gameDataMap = AGSWhispersyncClient.GetGameData())
        {
            ResolveConflict(_gameDataMap, useCloud);
        }
    }
        #endregion
        #endregion



        #region INIT CALLBACKS

        /// <summary>
        /// Sets the status to Unavailable and unsubscribes both init handlers, so a later ready
        /// event during this attempt is ignored.
        /// </summary>
        private static void ServiceNotReadyHandler(string error)
    {
        initializationStatus = EInitializationStatus.Unavailable;
        UnsubscribeFromGameCircleInitializationEvents();
        Debug.LogWarning($"[AmazonGameCircle] Service is not ready: {error}");
    }

    /// <summary>
    /// Marks the service Ready, unsubscribes the init handlers, re-enables pop-ups, requests the
    /// local player and attaches the sign-in and Whispersync listeners.
    /// </summary>
    private static void ServiceReadyHandler()
    {
        initializationStatus = EInitializationStatus.Ready;

        //unsubscribe from GameCircle initialization events
        UnsubscribeFromGameCircleInitializationEvents();

        //enable popup
        AGSClient.SetPopUpEnabled(true);
        AGSClient.SetPopUpLocation(GameCirclePopupLocation.BOTTOM_CENTER);
#pragma warning disable
        AGSPlayerClient.RequestLocalPlayer(0); //set 0 to receive a AGSPlayer instance or -1 for ProfilePhotoURIs field to be populated
#pragma warning restore

        //Listen for events that players sing in and out
        AGSPlayerClient.OnSignedInStateChangedEvent += HandleSignedInStateChanged;

        //Listen for events on Whispersync
        AGSWhispersyncClient.OnFirstSynchronizeEvent += HandleFirstSynchronize;
        // New cloud data and a finished upload both go to the same handler and raise
        // OnPotentialConflictEvent.
        AGSWhispersyncClient.OnNewCloudDataEvent += HandlePotentialConflict;
        AGSWhispersyncClient.OnDataUploadedToCloudEvent += HandlePotentialConflict;
    }

    /// <summary>
    /// Syncs on every sign-in state change, whether the player signed in or out.
    /// </summary>
    private static void HandleSignedInStateChanged(bool isSignedIn)
    {
        // This function gets called when the Local Player signed in State Changes
        AGSWhispersyncClient.Synchronize();
    }

    /// <summary>
    /// Passes the first Whispersync completion on to anyone subscribed to OnFirstSynchronizeEvent.
    /// </summary>
    private static void HandleFirstSynchronize()
    {
        OnFirstSynchronizeEvent?.Invoke();
    }

    private static void HandlePotentialConflict()
    {
        OnPotentialConflictEvent?.Invoke();
    }

    #endregion

    /// <summary>
    /// Removes one subscription added by UnlockAchievement and logs the achievement ID and error
    /// when the update failed.
    /// </summary>
    private static void HandleUpdateAchievementCompleted(AGSUpdateAchievementResponse obj)
    {
        AGSAchievementsClient.UpdateAchievementCompleted -= HandleUpdateAchievementCompleted;

        if (obj.IsError())
        {
            Debug.LogError($"[AmazonGameCircle] Error updating achievement '{obj.achievementId}': {obj.error}!");
        }
    }

    /// <summary>
    /// Removes one subscription added by SubmitScore and logs the leaderboard ID and error when the
    /// submission failed.
    /// </summary>
    static void HandleSubmitScoreCompleted(AGSSubmitScoreResponse obj)
    {
        AGSLeaderboardsClient.SubmitScoreCompleted -= HandleSubmitScoreCompleted;

        if (obj.IsError())
        {
            Debug.LogError($"[AmazonGameCircle] Error submitting score to leaderboard '{obj.leaderboardId}': {obj.error}!");
        }
    }
}
