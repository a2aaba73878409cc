/*
 * Keeps the map progression as one flat dictionary of booleans keyed by level, object and
 * property, shared by every map in the game. Initialize loads it either from a tag of an ES2Reader
 * or from the selected slot's own file, and Save writes it in the same two ways, as a base64
 * string of the serialized dictionary. The slot helpers build each file path from the slot's label
 * under the save root.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Serialization;

namespace MapMode
{
    /// <summary>
    /// What the player's map knows of each level's objects: boolean properties (PropertyKey) per
    /// level and object, saved per user slot in "&lt;slot&gt;_MapProgression.save".
    /// </summary>
    public static class ProgressionData
    {
        public const string FILENAME_LABEL = "MapProgression";
        private const string FILENAME_FORMAT = "{0}_" + FILENAME_LABEL + ".{1}";
        private const string SAVE_TAG = "MAP_PROGRESSION";

        /// <summary>
        /// Initialize replaces this dictionary only when it finds stored data; otherwise it keeps
        /// whatever was already held, unless Clear ran first.
        /// </summary>
        private static Dictionary<string, bool> values = new Dictionary<string, bool>();

        public static void Clear()
        {
            values.Clear();
        }

        /// <summary>
        /// Reads the selected slot's map progression; nothing is read without a selected slot or
        /// stored data.
        /// </summary>
        public static void Initialize(ES2Reader reader)
        {
            string stored = null;
            if (reader != null)
            {
                if (reader.TagExists(SAVE_TAG))
                {
                    stored = reader.Read<string>(SAVE_TAG);
                }
            }
            else if (GlobalSingletonWrapper<SaveLoadMgr>.Instance != null
                && GlobalSingletonWrapper<SaveLoadMgr>.Instance.IsUserSlotSelected()
                && ES2.Exists(GetCurrentSaveFilePath()))
            {
                stored = ES2.Load<string>(GetCurrentSaveFilePath());
            }

            if (!string.IsNullOrEmpty(stored))
            {
                // Undoes Save: base64 back to bytes, then bytes back to the dictionary.
                values = UnitySerializer.Deserialize<Dictionary<string, bool>>(Convert.FromBase64String(stored));
            }
        }

        public static void Save(ES2Writer writer)
        {
            string stored = Convert.ToBase64String(UnitySerializer.Serialize(values));
            // With a writer the string goes under SAVE_TAG in a file the caller writes; without
            // one it becomes the whole file of the selected slot.
            if (writer != null)
            {
                writer.Write(stored, SAVE_TAG);
            }
            else
            {
                ES2.Save(stored, GetCurrentSaveFilePath());
            }
        }

        public static string GetCurrentSaveFilePath()
        {
            // Needs a SaveLoadMgr with a slot selected. A slot label L gives
            // "L_MapProgression.save" under the save root.
            return Path.Combine(SaveLoadUtils.SaveRootDir, string.Format(FILENAME_FORMAT, GlobalSingletonWrapper<SaveLoadMgr>.Instance.GetCurrentUserSlotLabel(), "save"));
        }

        public static string GetCurrentSaveFilePath(uint slot)
        {
            return Path.Combine(SaveLoadUtils.SaveRootDir, string.Format(FILENAME_FORMAT, SaveLoadMgr.GetUserSlotLabel(slot), "save"));
        }

        public static void DeleteFile(uint slot, ES2Writer writer)
        {
            SaveLoadUtils.DeleteSave(GetCurrentSaveFilePath(slot), SAVE_TAG, writer);
        }

        public static void Copy(uint srcSlot, uint dstSlot)
        {
            SaveLoadUtils.CopySaveFile(GetCurrentSaveFilePath(srcSlot), GetCurrentSaveFilePath(dstSlot));
        }

        /// <summary>
        /// uint.MaxValue stamps the selected slot's file.
        /// </summary>
        public static void UpdateLastSaveGameTimeStamp(uint userSlotIndex)
        {
            // Any other index names that slot's file, whether or not it is the one selected.
            SaveLoadUtils.UpdateSaveFileTimestamp(userSlotIndex == uint.MaxValue ? GetCurrentSaveFilePath() : GetCurrentSaveFilePath(userSlotIndex));
        }

        /// <summary>
        /// False, with value false, when the property was never set.
        /// </summary>
        public static bool GetBooleanValue(string levelID, string objectID, string propertyKey, out bool value)
        {
            return values.TryGetValue(GetKey(levelID, objectID, propertyKey), out value);
        }

        public static void SetBooleanValue(string levelID, string objectID, string propertyKey, bool value)
        {
            values[GetKey(levelID, objectID, propertyKey)] = value;
        }

        private static string GetKey(string levelID, string objectID, string propertyKey)
        {
            // Level "L1", object "C3" and property "P" give the key "L1/C3/P".
            return levelID + "/" + objectID + "/" + propertyKey;
        }
    }
}
