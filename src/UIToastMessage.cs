/// <summary>
/// A short message shown on screen for a while.
/// </summary>
public class UIToastMessage
{
    public const float DefaultDisplayTime = 3f;

    private readonly string message;
    private readonly float displayTime;

    public UIToastMessage(string message, float displayTime = DefaultDisplayTime)
    {
        this.message = message;
        this.displayTime = displayTime;
    }

    public string Message
    {
        get { return message; }
    }

    public float DisplayTime
    {
        get { return displayTime; }
    }
}
