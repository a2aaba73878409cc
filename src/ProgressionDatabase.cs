using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Every story event ID the game knows, read from the text asset "ProgressionDatabase" (one ID a
/// line), and the per-chapter progression rules.
/// </summary>
public class ProgressionDatabase : GlobalSingletonWrapper<ProgressionDatabase>
{
    public const string RESOURCE_PATH = "ProgressionDatabase";

    /// <summary>
    /// Global is 0 and CH1 to CH5 are 1 to 5; the values are used as chapter and stinger indices.
    /// </summary>
    public enum EChapter
    {
        Global,
        CH1,
        CH2,
        CH3,
        CH4,
        CH5,
        Unknown
    }

    public enum Episode
    {
        EP1,
        EP2,
        EP3,
        EP4,
        EP5
    }

    private const string JOURNALISM_PUZZLE_COMPLETED_EVENT_ID = "CH3_OBJ_JournalismPuzzle_HasCompleted";

    private Dictionary<string, ProgressionEventID> _eventIDs;

    protected override string GetInstantiatedObjectName() { return "Progression Database"; }

    protected override void Init()
    {
        _eventIDs = new Dictionary<string, ProgressionEventID>();
        TextAsset database = Resources.Load<TextAsset>(RESOURCE_PATH);
        if (database == null)
        {
            Debug.LogError("[ProgressionDatabase] Missing resource " + RESOURCE_PATH);
            return;
        }
        string[] lines = database.text.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
        for (int i = 0; i < lines.Length; i++)
        {
            string id = lines[i].Trim();
            if (id.Length > 0 && !_eventIDs.ContainsKey(id))
            {
                _eventIDs.Add(id, new ProgressionEventID());
            }
        }
    }

    /// <summary>
    /// Null for a null, empty or unknown ID.
    /// </summary>
    public ProgressionEventID GetEventID(string eventID)
    {
        ProgressionEventID progressionEventID = null;
        if (!string.IsNullOrEmpty(eventID))
        {
            _eventIDs.TryGetValue(eventID, out progressionEventID);
        }
        return progressionEventID;
    }

    public bool ValidateEventID(string eventID)
    {
        bool isValid = GetEventID(eventID) != null;
        if (!isValid)
        {
            Debug.LogWarning("[ProgressionDatabase] Unknown progression event ID '" + eventID + "'");
        }
        return isValid;
    }

    /// <summary>
    /// "CH1_STARTED" for CH1; null for Global and Unknown, which have no begin event.
    /// </summary>
    public static string GetBeginChapterEventID(EChapter chapter)
    {
        return IsStoryChapter(chapter) ? chapter + "_STARTED" : null;
    }

    public static string GetEndChapterEventID(EChapter chapter)
    {
        return IsStoryChapter(chapter) ? chapter + "_COMPLETED" : null;
    }

    /// <summary>
    /// The hacker level a chapter starts at most with: its own number (CH3 starts at level 3 at
    /// most); Global and Unknown do not cap.
    /// </summary>
    public static int GetMaxHackerLevelForChapterStart(EChapter chapter)
    {
        return IsStoryChapter(chapter) ? (int)chapter : NetworkMode.MaxHackerLevel;
    }

    /// <summary>
    /// The highest hacker level a door may need in the current chapter's spaces: one above the
    /// level the chapter starts at.
    /// </summary>
    public static int GetMaxHackerLevelInSpacesForChapter()
    {
        EChapter chapter = GlobalSingletonWrapper<ProgressionMgr>.Instance != null ? GlobalSingletonWrapper<ProgressionMgr>.Instance.GetOwnerChapter() : EChapter.Global;
        return Mathf.Min(GetMaxHackerLevelForChapterStart(chapter) + 1, NetworkMode.MaxHackerLevel);
    }

    public static bool HasEverCompletedJournalismPuzzle()
    {
        return GlobalSingletonWrapper<ProgressionMgr>.Instance != null
            && GlobalSingletonWrapper<ProgressionMgr>.Instance.HasEventIDTriggered(JOURNALISM_PUZZLE_COMPLETED_EVENT_ID);
    }

    private static bool IsStoryChapter(EChapter chapter)
    {
        return chapter >= EChapter.CH1 && chapter <= EChapter.CH5;
    }
}
