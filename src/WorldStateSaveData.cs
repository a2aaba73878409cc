using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Serialization;
using UnityEngine;

/// <summary>
/// The state of the world per room (scene): what Unity Serializer saves of each room's scripts.
/// Leaving or saving a room caches its state; a room loaded through here gets its cached state
/// back the frame after it is in, then the player is put back into it. A save writes the
/// checkpoint room and every cached room to "&lt;slot&gt;_World.save" as one string.
/// </summary>
public static class WorldStateSaveData
{
    public const string FILENAME_LABEL = "World";
    private const string FILENAME_FORMAT = "{0}_" + FILENAME_LABEL + ".{1}";
    private const string SAVE_TAG = "WORLD_SAVE";

    /// <summary>
    /// What one save holds.
    /// </summary>
    private class StoredWorld
    {
        public string CheckpointRoom;
        public Dictionary<string, string> Rooms = new Dictionary<string, string>();
    }

    private static Dictionary<string, string> cachedRooms = new Dictionary<string, string>();
    private static string checkpointRoom;
    private static string roomToRestore;
    private static bool saveWhenRestored;
    private static bool listeningForLoads;

    /// <summary>
    /// Raised before the current room's state is cached, so scripts store what they keep elsewhere.
    /// </summary>
    public static event Action OnCacheWorldState;

    /// <summary>
    /// True from the request to load saved world state until it has been put back.
    /// </summary>
    public static bool LoadWaitingOrInProgress { get; set; }

    public static void CacheCurrentRoom()
    {
        if (OnCacheWorldState != null)
        {
            OnCacheWorldState();
        }
        cachedRooms[Application.loadedLevelName] = LevelSerializer.SerializeLevel();
    }

    public static void ClearCachedSaveState()
    {
        cachedRooms.Clear();
        checkpointRoom = null;
    }

    /// <summary>
    /// The room the player is in becomes the one a resumed game starts in.
    /// </summary>
    public static void WriteCheckpointInfo(ES2Writer writer)
    {
        checkpointRoom = Application.loadedLevelName;
        Write(writer);
    }

    public static void SaveAllRooms(ES2Writer writer)
    {
        Write(writer);
    }

    public static bool HasStoredSaveData(ES2Reader reader)
    {
        return reader != null ? reader.TagExists(SAVE_TAG) : ES2.Exists(GetCurrentSaveFilePath());
    }

    /// <summary>
    /// Takes the saved rooms as the cache and loads the checkpoint room, the stored player data
    /// going with it; withFade fades out and in around the load.
    /// </summary>
    public static void LoadCheckpoint(ES2Reader reader, bool withFade)
    {
        StoredWorld stored = Read(reader);
        cachedRooms = stored.Rooms;
        checkpointRoom = stored.CheckpointRoom;
        PrepareRestore(stored.CheckpointRoom, false);
        if (withFade)
        {
            SceneLoadTransition.LoadScene_FadeOutFadeIn(stored.CheckpointRoom, Color.black, 1f, 1f, null, false);
        }
        else
        {
            LevelLoadMgr.LoadLevel(stored.CheckpointRoom, true);
        }
    }

    /// <summary>
    /// Loads the room with the cached player data; a room not cached gets its saved state, if any.
    /// </summary>
    public static void LoadRoom(string sceneName, ES2Reader reader)
    {
        if (!cachedRooms.ContainsKey(sceneName) && HasStoredSaveData(reader))
        {
            string roomState;
            if (Read(reader).Rooms.TryGetValue(sceneName, out roomState))
            {
                cachedRooms[sceneName] = roomState;
            }
        }
        PrepareRestore(sceneName, false);
        LevelLoadMgr.LoadLevel(sceneName, true);
    }

    /// <summary>
    /// Leaves the current room (its state cached) for another, fading out and in.
    /// </summary>
    public static void LoadRoomWithStandardFade(string sceneName)
    {
        CacheCurrentRoom();
        PrepareRestore(sceneName, false);
        LevelLoadMgr.LoadLevel_StandardFade(sceneName);
    }

    /// <summary>
    /// As LoadRoomWithStandardFade, then a checkpoint save once the player is in the new room.
    /// </summary>
    public static void LoadRoomWithStandardFadeAndSave(string sceneName)
    {
        CacheCurrentRoom();
        PrepareRestore(sceneName, true);
        LevelLoadMgr.LoadLevel_StandardFade(sceneName);
    }

    public static void Delete(uint slotIndex, ES2Writer writer)
    {
        SaveLoadUtils.DeleteSave(GetCurrentSaveFilePath(slotIndex), SAVE_TAG, writer);
    }

    public static void Copy(uint srcSlot, uint dstSlot)
    {
        SaveLoadUtils.CopySaveFile(GetCurrentSaveFilePath(srcSlot), GetCurrentSaveFilePath(dstSlot));
    }

    public static string GetCurrentSaveFilePath()
    {
        return Path.Combine(SaveLoadUtils.SaveRootDir, string.Format(FILENAME_FORMAT, GlobalSingletonWrapper<SaveLoadMgr>.Instance.GetCurrentUserSlotLabel(), "save"));
    }

    public static string GetCurrentSaveFilePath(uint slot)
    {
        return Path.Combine(SaveLoadUtils.SaveRootDir, string.Format(FILENAME_FORMAT, SaveLoadMgr.GetUserSlotLabel(slot), "save"));
    }

    /// <summary>
    /// uint.MaxValue stamps the selected slot's file.
    /// </summary>
    public static void UpdateLastSaveGameTimeStamp(uint userSlotIndex)
    {
        SaveLoadUtils.UpdateSaveFileTimestamp(userSlotIndex == uint.MaxValue ? GetCurrentSaveFilePath() : GetCurrentSaveFilePath(userSlotIndex));
    }

    /// <summary>
    /// Version 1 saves kept only the player and the stats in PlayerPrefs, never the world, so there
    /// is nothing to convert.
    /// </summary>
    public static bool AttemptToConvert_V1_to_V2(uint userSlotIndex, bool deleteSourceSaveData)
    {
        return false;
    }

    public static void Save_RawDataString_Debug(string rawDataString, ES2Writer writer)
    {
        if (writer != null)
        {
            writer.Write(rawDataString, SAVE_TAG);
        }
        else
        {
            ES2.Save(rawDataString, GetCurrentSaveFilePath());
        }
    }

    public static void Save_RawData_Debug(byte[] rawData, ES2Writer writer)
    {
        if (writer != null)
        {
            throw new NotImplementedException("Platforms that save to a single stream cannot import WorldStateSaveData in this format.");
        }
        ES2.SaveRaw(rawData, GetCurrentSaveFilePath());
    }

    /// <summary>
    /// The stored string, or an empty string when nothing is stored.
    /// </summary>
    public static string Load_RawDataString_Debug(ES2Reader reader)
    {
        if (!HasStoredSaveData(reader))
        {
            return string.Empty;
        }
        return reader != null ? reader.Read<string>(SAVE_TAG) : ES2.Load<string>(GetCurrentSaveFilePath());
    }

    private static void Write(ES2Writer writer)
    {
        StoredWorld stored = new StoredWorld
        {
            CheckpointRoom = checkpointRoom,
            Rooms = new Dictionary<string, string>(cachedRooms)
        };
        string data = Convert.ToBase64String(UnitySerializer.Serialize(stored));
        Save_RawDataString_Debug(data, writer);
    }

    private static StoredWorld Read(ES2Reader reader)
    {
        return UnitySerializer.Deserialize<StoredWorld>(Convert.FromBase64String(Load_RawDataString_Debug(reader)));
    }

    private static void PrepareRestore(string sceneName, bool saveAfterwards)
    {
        roomToRestore = sceneName;
        saveWhenRestored = saveAfterwards;
        if (!listeningForLoads)
        {
            UnityEngine.SceneManagement.SceneManager.sceneLoaded += OnSceneLoaded;
            listeningForLoads = true;
        }
    }

    private static void OnSceneLoaded(UnityEngine.SceneManagement.Scene scene, UnityEngine.SceneManagement.LoadSceneMode mode)
    {
        if (mode != UnityEngine.SceneManagement.LoadSceneMode.Single || scene.name != roomToRestore)
        {
            return;
        }
        // The room's objects are all in only once the load frame is over.
        if (GlobalSingletonWrapper<SaveLoadMgr>.Instance != null)
        {
            GlobalSingletonWrapper<SaveLoadMgr>.Instance.StartCoroutine(RestoreNextFrame());
        }
        else
        {
            RestoreRoom();
        }
    }

    private static IEnumerator RestoreNextFrame()
    {
        yield return null;
        RestoreRoom();
    }

    private static void RestoreRoom()
    {
        string room = roomToRestore;
        bool save = saveWhenRestored;
        roomToRestore = null;
        saveWhenRestored = false;

        string roomState;
        if (cachedRooms.TryGetValue(room, out roomState))
        {
            LevelSerializer.LoadNow(roomState);
        }
        LoadWaitingOrInProgress = false;

        SaveLoadMgr saveLoadMgr = GlobalSingletonWrapper<SaveLoadMgr>.Instance;
        if (saveLoadMgr != null)
        {
            saveLoadMgr.LoadPlayer();
            if (save)
            {
                saveLoadMgr.SceneLoadTransitionCheckpointSave();
            }
        }
    }
}
