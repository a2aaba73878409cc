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
    /// In a shared stream only the tag goes; otherwise the slot's own file is deleted.
    /// </summary>
    public static void DeleteSave(string filePath, string tag, ES2Writer writer)
    {
        if (writer != null)
        {
            writer.Delete(tag);
        }
        else if (ES2.Exists(filePath))
        {
            ES2.Delete(filePath);
        }
    }

    /// <summary>
    /// Copies the stored file as it is; a source slot without one leaves the target without one.
    /// </summary>
    public static void CopySaveFile(string fromFilePath, string toFilePath)
    {
        if (ES2.Exists(toFilePath))
        {
            ES2.Delete(toFilePath);
        }
        if (ES2.Exists(fromFilePath))
        {
            ES2.SaveRaw(ES2.LoadRaw(fromFilePath), toFilePath);
        }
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
