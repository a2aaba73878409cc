/*
 * Stores, reads and deletes int, float and string values in Unity PlayerPrefs under a fixed key
 * prefix. Each key written through a setter is also registered in an in-memory list per value
 * type, which DeleteAll and DeleteKey consult. Activation is written to its own unprefixed
 * PlayerPrefs key. Deactivating runs the sync routine before clearing that setting, while
 * activating only sets it.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public static class iCloudPlayerPrefs
{
	private const string ICloudActivatedSaveKey = "iCloudActivated";

	public static bool iCloudActivated
	{
		get
		{
			// Returns true whatever the setter or DeleteICloudSetting stored.
			return true;
		}
		private set
		{
			PlayerPrefs.SetInt(ICloudActivatedSaveKey, value == false ? 0 : 1);
		}
	}

	public static void DeleteICloudSetting()
	{
		PlayerPrefs.SetInt(ICloudActivatedSaveKey, 0);
	}

	public static event Action HandlePotentialConflictEvent;

	private const string ICLOUD_SAVE_PREFIX = "iCloudSavePrefix09876";
	private const string ICLOUD_SAVE_KEY_PARSE_DIVIDER = "iCSKPD3578975";
	/// <summary>
	/// Keys written through SetFloat, SetInt and SetString, grouped by value type. It is held only
	/// in memory, so it starts empty each run.
	/// </summary>
	private static Dictionary<iCloudSaveDataTypes, List<string>> localPlayerPrefKeys;

	static iCloudPlayerPrefs()
	{
		localPlayerPrefKeys = new Dictionary<iCloudSaveDataTypes, List<string>>();
	}

	private static void handlePotentialConflict()
	{
		// The null check stops raising the event from throwing when it has no subscribers.
		if(HandlePotentialConflictEvent != null)
		{
			HandlePotentialConflictEvent();
		}
	}

	private static void handleKeyValueStoreChange(List<object> obj)
	{
		synchronizePlayerPrefsAndiCloud();
	}

	public static void DeactivateiCloud()
	{
		synchronizePlayerPrefsAndiCloud();
		iCloudActivated = false;
	}

	public static void ActivateiCloud()
	{
		iCloudActivated = true;
	}

	public static void DeleteAll()
	{
		string ICloudSaveKey = string.Empty;
		// Deletes only keys present in the registry, then replaces it with an empty dictionary.
		// Prefixed keys from earlier runs that were not set again this run stay in PlayerPrefs.
		foreach(List<string> localKeys in localPlayerPrefKeys.Values)
		{
			if(localKeys == null)
				continue;

			foreach(string localKey in localKeys)
			{
				ICloudSaveKey = ICLOUD_SAVE_PREFIX + localKey;
				if(PlayerPrefs.HasKey(ICloudSaveKey))
				{
					PlayerPrefs.DeleteKey(ICloudSaveKey);
				}
			}
		}
		
		localPlayerPrefKeys = new Dictionary<iCloudSaveDataTypes, List<string>>();
	}

	public static void DeleteKey(string key)
	{
		PlayerPrefs.DeleteKey(ICLOUD_SAVE_PREFIX + key);
		bool foundKey = false;
		foreach(List<string> localKeys in localPlayerPrefKeys.Values)
		{
			if(localKeys == null)
				continue;

			foreach(string localKey in localKeys)
			{
				if(localKey == key)
				{
					localKeys.Remove(localKey);
					foundKey = true;
					// Stops enumerating right after Remove, because continuing a foreach over a
					// changed list throws InvalidOperationException. The outer break then ends the
					// search, so only the first match is dropped.
					break;
				}
			}

			if(foundKey == true)
				break;
		}
	}

	public static float GetFloat(string key)
	{
		// Reads under the prefixed key, so a missing key gives the PlayerPrefs default of 0.
		return PlayerPrefs.GetFloat(ICLOUD_SAVE_PREFIX + key);
	}

	public static int GetInt(string key)
	{
		return PlayerPrefs.GetInt(ICLOUD_SAVE_PREFIX + key);
	}

	public static string GetString(string key)
	{
		return PlayerPrefs.GetString(ICLOUD_SAVE_PREFIX + key);
	}

	public static bool HasKey(string key)
	{
		return PlayerPrefs.HasKey(ICLOUD_SAVE_PREFIX + key);
	}

	public static void Save()
	{
		PlayerPrefs.Save();
	}


	public static void Synchronize()
	{
		if(iCloudActivated == false)
			return;
	}

	private enum iCloudSaveDataTypes
	{
	saveTypeString,
	saveTypeInt,
	saveTypeFloat
	}

	public static void SetFloat(string key, float keyValue)
	{
		iCloudSaveDataTypes saveDataType = iCloudSaveDataTypes.saveTypeFloat;
		PlayerPrefs.SetFloat(ICLOUD_SAVE_PREFIX + key, keyValue);
		tryRegisterNewKey(key, saveDataType);
	}

	public static void SetInt(string key, int keyValue)
	{
		iCloudSaveDataTypes saveDataType = iCloudSaveDataTypes.saveTypeInt;
		PlayerPrefs.SetInt(ICLOUD_SAVE_PREFIX + key, keyValue);
		tryRegisterNewKey(key, saveDataType);

	}

	public static void SetString(string key, string keyValue)
	{
		iCloudSaveDataTypes saveDataType = iCloudSaveDataTypes.saveTypeString;
		PlayerPrefs.SetString(ICLOUD_SAVE_PREFIX + key, keyValue);
		tryRegisterNewKey(key, saveDataType);
	}

	//================= PRIVATE ===================//
	private static void synchronizePlayerPrefsAndiCloud()
	{
	}

	private static bool isThereConflictingUserData()
	{
		return false;
	}

	/// <summary>
	/// Creates the type's list when it is absent or null, then adds the key once. Calling
	/// SetInt("score", 5) twice leaves one "score" entry under saveTypeInt, and a key set under two
	/// types appears in both lists.
	/// </summary>
	private static void tryRegisterNewKey(string key, iCloudSaveDataTypes saveDataType)
	{
		if(localPlayerPrefKeys.ContainsKey(saveDataType) == false)
		{
			localPlayerPrefKeys.Add(saveDataType, new List<string>());
		}
		else if(localPlayerPrefKeys[saveDataType] == null)
		{
			localPlayerPrefKeys[saveDataType] = new List<string>();
		}

		if(localPlayerPrefKeys[saveDataType].Contains(key) == false)
		{
			localPlayerPrefKeys[saveDataType].Add(key);
		}
	}

}
