using AI;

/// <summary>
/// The player's latest command: a tap on the world or a world-state command such as using an
/// object. A command counts as received from when it is set until ConsumeInput at frame end.
/// </summary>
public class InputInformation
{
    private ClickInformation clickCommand;
    private WorldStateCommand worldStateCommand;
    private bool receivedClick;
    private bool receivedOtherCommand;

    /// <summary>
    /// The last single tap, kept whether or not it became a command, so a double tap can be
    /// compared with it.
    /// </summary>
    public ClickInformation SingleClick { get; set; }

    /// <summary>
    /// Seconds since the last command; a new command starts it again from zero.
    /// </summary>
    public float TimeSinceLastInput { get; set; }

    public ClickInformation ClickCommand
    {
        get { return clickCommand; }
        set
        {
            clickCommand = value;
            receivedClick = true;
            receivedOtherCommand = false;
            TimeSinceLastInput = 0.0f;
        }
    }

    public WorldStateCommand WorldStateCommand
    {
        get { return worldStateCommand; }
        set
        {
            worldStateCommand = value;
            receivedOtherCommand = true;
            receivedClick = false;
            TimeSinceLastInput = 0.0f;
        }
    }

    public bool ReceivedClick
    {
        get { return receivedClick; }
    }

    public bool ReceivedOtherCommand
    {
        get { return receivedOtherCommand; }
    }

    public bool ReceivedAnyCommand
    {
        get { return receivedClick || receivedOtherCommand; }
    }

    public bool HasReceivedSpecialCommand(PROPERTY_KEY key)
    {
        return receivedOtherCommand && worldStateCommand.propertyKey == key;
    }

    /// <summary>
    /// Marks the command as handled; what it was stays readable.
    /// </summary>
    public void ConsumeInput()
    {
        receivedClick = false;
        receivedOtherCommand = false;
    }

    public void Clear()
    {
        ConsumeInput();
        clickCommand = new ClickInformation();
        worldStateCommand = new WorldStateCommand { propertyKey = PROPERTY_KEY.InvalidKey };
        SingleClick = new ClickInformation();
        TimeSinceLastInput = 0.0f;
    }
}
