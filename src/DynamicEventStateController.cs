/// <summary>
/// Starts or stops one dynamic event only when that changes its state, so repeated requests call
/// it once.
/// </summary>
public class DynamicEventStateController
{
    private readonly DynamicEvent dynamicEvent;
    private bool started;

    public DynamicEventStateController(DynamicEvent dynamicEvent)
    {
        this.dynamicEvent = dynamicEvent;
    }

    public void AttemptCallStart()
    {
        if (!started && dynamicEvent != null)
        {
            started = true;
            dynamicEvent.StartEvent();
        }
    }

    public void AttemptCallStop()
    {
        if (started && dynamicEvent != null)
        {
            started = false;
            dynamicEvent.StopEvent();
        }
    }
}
