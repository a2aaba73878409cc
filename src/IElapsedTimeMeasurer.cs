/// <summary>
/// A clock in milliseconds that can say whether it is running.
/// </summary>
public interface IElapsedTimeMeasurer {
    long GetElapsedTime();

    bool IsTimePassing();
}
