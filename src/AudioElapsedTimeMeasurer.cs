/*
 * Supplies elapsed milliseconds from an audio cue player while one is set, and from a stopwatch
 * otherwise. The two are kept in step, so the reported time carries on without a jump when the cue
 * player is removed.
 */
using System.Diagnostics;

/*
 * Takes the time from the cue player while there is one, otherwise from the stopwatch offset by the last known difference
 */
public class AudioElapsedTimeMeasurer : IElapsedTimeMeasurer {
    private AudioCuePlayer cuePlayer;
    private Stopwatch stopwatch;

    private long difference;

    public AudioElapsedTimeMeasurer( AudioCuePlayer cuePlayer, Stopwatch stopwatch ) {
        CuePlayer = cuePlayer;
        difference = 0;
        this.stopwatch = stopwatch;
    }

    public AudioCuePlayer CuePlayer {
        get {
            return cuePlayer;
        }
        set {
            cuePlayer = value;
        }
    }

    public long GetElapsedTime() {
        long retVal;
        if (cuePlayer != null) {
            retVal = cuePlayer.GetTime();
            if (stopwatch != null) {
                // Each cue reading stores its offset from the stopwatch. For example, a cue at
                // 5000 and a stopwatch at 4200 store 800, so after the player is cleared a
                // stopwatch reading of 6000 reports 6800.
                difference = retVal - stopwatch.ElapsedMilliseconds;
            }
        } else if (stopwatch != null) {
            retVal = stopwatch.ElapsedMilliseconds + difference;
        } else {
            retVal = long.MaxValue;
        }
        return retVal;
    }

    public bool IsTimePassing() {
        bool retVal;
        if (cuePlayer != null) {
            retVal = cuePlayer.IsPlayingOrPreparing();
        } else if (stopwatch != null) {
            retVal = stopwatch.IsRunning;
        } else {
            retVal = true;
        }
        return retVal;
    }
}
