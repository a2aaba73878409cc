/// <summary>
/// Passes both queries straight to the wrapped measurer without exposing the measurer itself to
/// holders of this object.
/// </summary>
public class ReadOnlyElapsedTimeMeasurer : IElapsedTimeMeasurer {
    private IElapsedTimeMeasurer timer;

    public ReadOnlyElapsedTimeMeasurer( IElapsedTimeMeasurer timer ) {
        this.timer = timer;
    }

    public long GetElapsedTime() {
        return timer.GetElapsedTime();
    }

    public bool IsTimePassing() {
        return timer.IsTimePassing();
    }
}
