/*
 * Keeps one loaded entry per sheet name, holding its cues parsed from XML, a count of requests and
 * whether the matching audio cue sheet was requested too. RequestCueSheet loads the entry and
 * counts up, and ReleaseCueSheet counts down and drops the entry and its audio sheet at zero. The
 * PlayDialog overloads look up a cue in a loaded entry, pick its next take and play it through
 * AudioCuePlayer, attaching a DialogEngine scene for the subtitle. Each RequestCueSheet call that
 * returns cues needs one matching ReleaseCueSheet; a call that returns null adds no count.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// Plays dialog lines from the cue sheets in Resources/Dialog, loaded by reference count with
/// their audio cue sheets.
/// </summary>
public static class DialogManager
{
    public const string RESOURCES_FOLDER = "Dialog/";

    private class LoadedSheet
    {
        public Dictionary<string, DialogCue> Cues;
        public int ReferenceCount;
        /// <summary>
        /// Records the result of the audio request, so that release only frees an audio sheet this
        /// entry requested.
        /// </summary>
        public bool AudioRequested;
    }

    private static readonly Dictionary<string, LoadedSheet> loadedSheets = new Dictionary<string, LoadedSheet>();
    /// <summary>
    /// XmlSerializer reads a DialogCueSheet root whose child elements deserialize as DialogCueData
    /// items.
    /// </summary>
    private static readonly XmlSerializer sheetSerializer = new XmlSerializer(typeof(List<DialogCueData>), new XmlRootAttribute("DialogCueSheet"));

    /// <summary>
    /// The sheet's cues by name, or null when the sheet has no dialog data.
    /// </summary>
    public static Dictionary<string, DialogCue> RequestCueSheet(string cueSheet)
    {
        if (string.IsNullOrEmpty(cueSheet))
        {
            return null;
        }

        LoadedSheet sheet;
        // Only the first request parses the file and requests the audio sheet; later requests
        // reuse the entry and only raise the count, so two requests need two releases.
        if (!loadedSheets.TryGetValue(cueSheet, out sheet))
        {
            Dictionary<string, DialogCue> cues = LoadCues(cueSheet);
            // Nothing is stored for a sheet with no dialog file, and releasing it afterwards is
            // harmless while it stays unloaded, since ReleaseCueSheet ignores names it does not
            // hold.
            if (cues == null)
            {
                return null;
            }
            sheet = new LoadedSheet { Cues = cues };
            sheet.AudioRequested = CueSheetManager.RequestCueSheet(cueSheet);
            loadedSheets.Add(cueSheet, sheet);
        }
        sheet.ReferenceCount++;
        return sheet.Cues;
    }

    public static void ReleaseCueSheet(string cueSheet)
    {
        LoadedSheet sheet;
        if (!string.IsNullOrEmpty(cueSheet) && loadedSheets.TryGetValue(cueSheet, out sheet))
        {
            sheet.ReferenceCount--;
            // Example: two requests followed by two releases take the count from 2 to 1 to 0; the
            // second release frees the audio sheet and removes the entry, so a later request
            // parses the file again.
            if (sheet.ReferenceCount <= 0)
            {
                if (sheet.AudioRequested)
                {
                    CueSheetManager.ReleaseCueSheet(cueSheet);
                }
                loadedSheets.Remove(cueSheet);
            }
        }
    }

    /// <summary>
    /// True when the sheet is loaded and has the cue.
    /// </summary>
    public static bool DoesCueExist(string cueSheet, string cueName)
    {
        return GetCue(cueSheet, cueName) != null;
    }

    public static AudioCuePlayer PlayDialog(string cueSheet, string cueName)
    {
        return PlayDialog(cueSheet, cueName, Vector3.zero);
    }

    public static AudioCuePlayer PlayDialog(string cueSheet, string cueName, Vector3 position)
    {
        return PlayDialog(cueSheet, cueName, position, AudioCuePlayer.PlaySpeedMatch.MatchPause);
    }

    public static AudioCuePlayer PlayDialog(string cueSheet, string cueName, Vector3 position, AudioCuePlayer.PlaySpeedMatch playSpeedMatch)
    {
        return PlayDialog(cueSheet, cueName, position, playSpeedMatch, DialogEngine.SubtitleDisplayOption.Standard, null);
    }

    public static AudioCuePlayer PlayDialog(string cueSheet, string cueName, Vector3 position, AudioCuePlayer.PlaySpeedMatch playSpeedMatch, DialogEngine.SubtitleDisplayOption subtitleDisplayOption)
    {
        return PlayDialog(cueSheet, cueName, position, playSpeedMatch, subtitleDisplayOption, null);
    }

    /// <summary>
    /// Plays the cue's next take at the position, with its subtitle while subtitles are on; null
    /// when the cue is not loaded or no player is free.
    /// </summary>
    public static AudioCuePlayer PlayDialog(string cueSheet, string cueName, Vector3 position, AudioCuePlayer.PlaySpeedMatch playSpeedMatch, DialogEngine.SubtitleDisplayOption subtitleDisplayOption, Action onCueFinished)
    {
        // Only sheets already requested are searched, so a cue in an unrequested sheet is reported
        // as not found.
        DialogCue cue = GetCue(cueSheet, cueName);
        if (cue == null)
        {
            Debug.LogWarning(string.Format("[DialogManager] Cue '{0}' not found in loaded sheet '{1}'.", cueName, cueSheet));
            return null;
        }

        // The cue chooses which take comes next; a null take ends the call quietly, with no
        // warning and nothing played.
        DialogVarientData varient = cue.GetNextVarientData();
        if (varient == null)
        {
            return null;
        }

        AudioCuePlayer cuePlayer = AudioCuePlayer.PlayAudioCue(cueSheet, varient.AudioCueName, position, playSpeedMatch);
        if (cuePlayer != null)
        {
            // Storing the scene on the player ties the subtitle to that player; without a
            // DialogEngine or a subtitle, or with subtitles off, the line plays with no subtitle.
            if (DialogEngine.Instance != null && varient.Subtitle != null && AreSubtitlesOn())
            {
                cuePlayer.OwnedDialogScene = DialogEngine.Instance.StartDialog(varient.Subtitle);
            }
            if (onCueFinished != null)
            {
                // The callback is attached only when a player exists, so a failed play never calls
                // it.
                cuePlayer.OnCueFinished += onCueFinished;
            }
        }
        return cuePlayer;
    }

    private static bool AreSubtitlesOn()
    {
        GlobalAppController appController = GlobalSingletonWrapper<GlobalAppController>.Instance;
        // Falls back to the options default until the app controller has cached the game options
        // save data.
        return (appController != null && appController.HasCachedGameOptionsSaveData)
            ? appController.CachedGameOptionsSaveData.IsSubtitlesOn
            : GameOptionsSaveData.IsSubtitlesOn_DefaultValue;
    }

    private static DialogCue GetCue(string cueSheet, string cueName)
    {
        LoadedSheet sheet;
        DialogCue cue = null;
        // The empty-name checks run first because Dictionary lookups throw on a null key.
        if (!string.IsNullOrEmpty(cueSheet) && !string.IsNullOrEmpty(cueName) && loadedSheets.TryGetValue(cueSheet, out sheet))
        {
            sheet.Cues.TryGetValue(cueName, out cue);
        }
        return cue;
    }

    private static Dictionary<string, DialogCue> LoadCues(string cueSheet)
    {
        // Example: sheet "Intro" loads the text asset at Resources/Dialog/Intro.
        TextAsset asset = Resources.Load<TextAsset>(RESOURCES_FOLDER + cueSheet);
        if (asset == null)
        {
            Debug.LogWarning("[DialogManager] No dialog data for cue sheet '" + cueSheet + "'.");
            return null;
        }

        List<DialogCueData> cueDatas;
        using (StringReader reader = new StringReader(asset.text))
        {
            // Malformed XML throws here and propagates out of RequestCueSheet before any audio
            // sheet is requested or any entry is added.
            cueDatas = (List<DialogCueData>)sheetSerializer.Deserialize(reader);
        }

        Dictionary<string, DialogCue> cues = new Dictionary<string, DialogCue>();
        for (int i = 0; i < cueDatas.Count; ++i)
        {
            // A repeated cue name keeps the last definition, since the indexer overwrites where
            // Add would throw.
            cues[cueDatas[i].Name] = new DialogCue(cueDatas[i]);
        }
        return cues;
    }
}
