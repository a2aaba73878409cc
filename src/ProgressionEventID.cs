/// <summary>
/// One story event known to the ProgressionDatabase.
/// </summary>
public class ProgressionEventID
{
}
