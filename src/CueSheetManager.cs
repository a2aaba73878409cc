using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Cue sheet manager. This should be the ONLY thing in the codebase that modifies the
/// cue sheet dictionary in CriAtom.
/// </summary>
public static class CueSheetManager {
    /// <summary>
    /// For debugging.
    /// </summary>
    private static bool _debugDisableAudioLoading;

    /// <summary>
    /// Dictionary of cue sheets. The key is the sheet name and the value is the
    /// reference count
    /// </summary>
    private static Dictionary<string, int> cueSheetReferenceCount = null;

    /// <summary>
    /// Debug property that disables the loading of all audio files.
    /// </summary>
    public static bool Debug_DisableAudioLoading {
        get { return _debugDisableAudioLoading; }
        set { _debugDisableAudioLoading = value; }
    }

    /// <summary>
    /// Dump the internal cue sheet dictionary
    /// </summary>
    public static Dictionary<string, int> Debug_GetCueSheetDictionary()
    {
        return cueSheetReferenceCount;
    }

    /// <summary>
    /// Request the given cue sheet to be loaded. If successful, then we should call
    /// ReleaseCueSheet later.
    /// </summary>
    /// <param name="cueSheetName">Name of the cue sheet.</param>
    public static bool RequestCueSheet(string cueSheetName) {
        if (_debugDisableAudioLoading) {
            return false;
        }

        bool status = false;
       
        // An empty name or an uninitialized CRI Atom returns false and leaves counts unchanged.
        // The caller must then not release.
        if (!string.IsNullOrEmpty(cueSheetName) && CriAtomPlugin.isInitialized)
        {
            // Dictionary is newly created?
            if (cueSheetReferenceCount == null)
            {
                cueSheetReferenceCount = new Dictionary<string, int>();
                // A sheet loads from two files named after it, e.g. "Music" loads Music.acb and
                // Music.awb.
                CriAtom.AddCueSheet(cueSheetName, string.Format("{0}.acb", cueSheetName), string.Format("{0}.awb", cueSheetName), null);
                cueSheetReferenceCount.Add(cueSheetName, 1);
            }
            else if (cueSheetReferenceCount.ContainsKey(cueSheetName))
            {
                // Already loaded, so only the count rises. N successful requests need N releases
                // before the sheet unloads.
                cueSheetReferenceCount[cueSheetName]++;
            }
            else
            {
                CriAtom.AddCueSheet(cueSheetName, string.Format("{0}.acb", cueSheetName), string.Format("{0}.awb", cueSheetName), null);
                cueSheetReferenceCount.Add(cueSheetName, 1);
            }

            status = true;
        }

        return status;
    }

    /// <summary>
    /// Release the given cue sheet. Only actually "release" it if there are no
    /// more active references to it.
    /// </summary>
    /// <param name="cueSheetName">Name of the cue sheet.</param>
    public static void ReleaseCueSheet(string cueSheetName) {
        if (_debugDisableAudioLoading) {
            return;
        }

        // Nothing changes during shutdown, before CRI Atom is initialized, or before any request
        // has made the dictionary.
        if (!string.IsNullOrEmpty(cueSheetName) && !GlobalAppController.IsShuttingDown &&
            CriAtomPlugin.isInitialized && cueSheetReferenceCount != null)
        {
            int refCount;
            if (cueSheetReferenceCount.TryGetValue(cueSheetName, out refCount))
            {
                // A count of 1 means this is the last holder. The sheet is unloaded and its key
                // dropped, so a later request loads it again. Unknown names are ignored.
                if (refCount > 1)
                {
                    cueSheetReferenceCount[cueSheetName]--;
                }
                else
                {
                    CriAtom.RemoveCueSheet(cueSheetName);
                    cueSheetReferenceCount.Remove(cueSheetName);
                }
            }
        }
    }
}
