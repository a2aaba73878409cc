/// <summary>
/// One story event known to the ProgressionDatabase.
/// </summary>
public class ProgressionEventID
{
    private readonly string _id;

    public ProgressionEventID(string id)
    {
        _id = id;
    }

    public string ID
    {
        get { return _id; }
    }
}
