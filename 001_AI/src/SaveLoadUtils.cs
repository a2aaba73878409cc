using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Where the save files live and how many user slots there are.
/// </summary>
public static class SaveLoadUtils
{
    public const uint MaxUserSlots = 3;

    public static string SaveRootDir
    {
        get { return Application.persistentDataPath; }
    }

    /// <summary>
    /// Stamps the file with the current time; a missing file is left alone.
    /// </summary>
    public static void UpdateSaveFileTimestamp(string path)
    {
        if (File.Exists(path))
        {
            File.SetLastWriteTimeUtc(path, DateTime.UtcNow);
        }
    }
}
