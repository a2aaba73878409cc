/*
 * Stores a StatTracker in iCloudPlayerPrefs as a Base64 string of UnitySerializer bytes. The key
 * is a user slot label plus a fixed suffix. The parameterless overloads use the slot SaveLoadMgr
 * currently has selected, and the uint overloads address a slot by index. Delete writes an empty
 * string instead of removing the key, and HasResumableSaveData and Load both treat an empty string
 * as no data.
 */
using UnityEngine;
using System;
using Serialization;

public static class StatTrackerSerializer_PlayerPrefs
{
    private const string StatSaveKeySuffix = "__RESUME__StatTracker";

    public static string GetSaveDataKey()
    {
        return GlobalSingletonWrapper<SaveLoadMgr>.Instance.GetCurrentUserSlotLabel() + StatSaveKeySuffix;
    }

    private static string GetSaveDataKey(uint slotIndex)
    {
        return SaveLoadMgr.GetUserSlotLabel(slotIndex) + StatSaveKeySuffix;
    }

    public static bool HasResumableSaveData()
    {
        return !string.IsNullOrEmpty(iCloudPlayerPrefs.GetString(GetSaveDataKey()));
    }

    public static bool HasResumableSaveData(uint userSlotIndex)
    {
        return !string.IsNullOrEmpty(iCloudPlayerPrefs.GetString(GetSaveDataKey(userSlotIndex)));
    }

    public static StatTracker Load()
    {
        return Load_Internal(GetSaveDataKey());
    }

    public static StatTracker Load(uint userSlotIndex)
    {
        return Load_Internal(GetSaveDataKey(userSlotIndex));
    }

    private static StatTracker Load_Internal(string playerPrefsKey )
    {
        string serializedDataAs64Base = iCloudPlayerPrefs.GetString(playerPrefsKey); 
        if (!string.IsNullOrEmpty(serializedDataAs64Base))
        {
            // Returns null when nothing is stored, and also when the deserialized object is not a
            // StatTracker, because of the as cast.
            return UnitySerializer.Deserialize(Convert.FromBase64String(serializedDataAs64Base)) as StatTracker;
        }
        return null;
    }

    public static void Delete( uint userSlotIndex )
    {
        iCloudPlayerPrefs.SetString(GetSaveDataKey(userSlotIndex), string.Empty);
        iCloudPlayerPrefs.Save();
    }

    [System.Obsolete]
    public static void Deprecated_Save(StatTracker statTracker)
    {
        iCloudPlayerPrefs.SetString(GetSaveDataKey(), Convert.ToBase64String(UnitySerializer.Serialize(statTracker)));
        iCloudPlayerPrefs.Save();
    }
}
