using Serialization;

/// <summary>
/// What the app remembers across all user slots; kept by GlobalAppController and saved to disk
/// with it.
/// </summary>
[DoNotSerializePublic]
public class AppSaveData
{
    [SerializeThis]
    private int _lastPlayedUserSlot = -1;
    [SerializeThis]
    private bool _isFirstTimeUsingApp = true;
    [SerializeThis]
    private ProgressionDatabase.EChapter _justBeatChapter = ProgressionDatabase.EChapter.Unknown;
    [SerializeThis]
    private bool _hasBeatenChapter5;

    /// <summary>
    /// -1 until a slot has been selected.
    /// </summary>
    public int LastPlayedUserSlot
    {
        get { return _lastPlayedUserSlot; }
        set { _lastPlayedUserSlot = value; }
    }

    public bool IsFirstTimeUsingApp
    {
        get { return _isFirstTimeUsingApp; }
        set { _isFirstTimeUsingApp = value; }
    }

    public ProgressionDatabase.EChapter JustBeatChapter
    {
        get { return _justBeatChapter; }
        set { _justBeatChapter = value; }
    }

    public bool HasBeatenChapter5
    {
        get { return _hasBeatenChapter5; }
        set { _hasBeatenChapter5 = value; }
    }
}
