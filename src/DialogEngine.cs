using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// Shows the subtitles of the dialog lines playing: DialogManager starts a scene for each line
/// with a subtitle while subtitles are on; the scene ends when its subtitle's time is up, or
/// earlier when the line's AudioCuePlayer is stopped.
/// </summary>
public class DialogEngine : MonoBehaviour
{
    public enum SubtitleDisplayOption
    {
        Standard
    }

    /// <summary>
    /// One spoken line on screen.
    /// </summary>
    public class DialogScene
    {
        public Subtitle Subtitle;
        public float TimeRemaining;
    }

    private static DialogEngine instance;

    private readonly List<DialogScene> activeScenes = new List<DialogScene>();

    public static DialogEngine Instance
    {
        get { return instance; }
    }

    /// <summary>
    /// Where the subtitles are shown.
    /// </summary>
    public UISubtitles UISubtitles { get; set; }

    /// <summary>
    /// The lines on screen, oldest first.
    /// </summary>
    public IList<DialogScene> ActiveScenes
    {
        get { return activeScenes.AsReadOnly(); }
    }

    private void Awake()
    {
        instance = this;
    }

    private void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    public DialogScene StartDialog(Subtitle subtitle)
    {
        DialogScene scene = new DialogScene
        {
            Subtitle = subtitle,
            TimeRemaining = subtitle.TimeDisplayed
        };
        activeScenes.Add(scene);
        RefreshSubtitles();
        return scene;
    }

    public void EndDialog(DialogScene scene)
    {
        if (activeScenes.Remove(scene))
        {
            RefreshSubtitles();
        }
    }

    /// <summary>
    /// The label shows the newest line on screen.
    /// </summary>
    private void RefreshSubtitles()
    {
        if (UISubtitles != null && UISubtitles.Label != null)
        {
            UISubtitles.Label.text = activeScenes.Count > 0 ? activeScenes[activeScenes.Count - 1].Subtitle.Text : string.Empty;
        }
    }

    /// <summary>
    /// Subtitles run on real time, so they leave the screen during a pause too.
    /// </summary>
    private void Update()
    {
        for (int i = activeScenes.Count - 1; i >= 0; --i)
        {
            activeScenes[i].TimeRemaining -= TimeManager.RealtimeDeltaTime;
            if (activeScenes[i].TimeRemaining <= 0f)
            {
                activeScenes.RemoveAt(i);
                RefreshSubtitles();
            }
        }
    }

    /// <summary>
    /// Wraps the text after startIndex at word boundaries so no line is longer than
    /// maxCharactersPerLine, using at most maxLines lines; what is left after the last break stays
    /// on the last line.
    /// </summary>
    public static string InsertAutomaticLineBreaks(string text, int startIndex, int maxCharactersPerLine, int maxLines)
    {
        if (string.IsNullOrEmpty(text) || startIndex >= text.Length)
        {
            return text;
        }

        StringBuilder result = new StringBuilder(text.Substring(0, startIndex));
        string[] words = text.Substring(startIndex).Split(' ');
        int lineLength = 0;
        int lines = 1;
        for (int i = 0; i < words.Length; ++i)
        {
            if (lineLength > 0 && lineLength + 1 + words[i].Length > maxCharactersPerLine && lines < maxLines)
            {
                result.Append('\n');
                lineLength = 0;
                ++lines;
            }
            else if (i > 0)
            {
                result.Append(' ');
                ++lineLength;
            }
            result.Append(words[i]);
            lineLength += words[i].Length;
        }
        return result.ToString();
    }
}
