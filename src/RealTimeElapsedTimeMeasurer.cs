/*
 * Reports milliseconds since construction from a stopwatch started there, and always reports time
 * as passing.
 */
using System.Diagnostics;

public class RealTimeElapsedTimeMeasurer : IElapsedTimeMeasurer {
    private Stopwatch stopwatch;

    public RealTimeElapsedTimeMeasurer() {
        stopwatch = new Stopwatch();
        stopwatch.Start();
    }

    public long GetElapsedTime() {
        return stopwatch.ElapsedMilliseconds;
    }

    public bool IsTimePassing() {
        return true;
    }
}
