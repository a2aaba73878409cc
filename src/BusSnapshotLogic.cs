/// <summary>
/// Picks one DSP bus snapshot from four inputs and applies it only when the choice changes. Each
/// setter stores its value and recomputes at once. Silence wins over the movie, the movie over the
/// control-state snapshot, and that over the camera snapshot.
/// </summary>
public static class BusSnapshotLogic
{
    private const string SILENCE = "SILENCE";
    private const string MOVIE = "LevelUpVideo";

    private static string _lastSetSnapshot = string.Empty;
    private static string _controlStateSnapshot = string.Empty;
    /// <summary>
    /// Until a camera snapshot is set, the fallback is Default.
    /// </summary>
    private static string _cameraSnapshot = "Default";
    private static bool _silence = false;
    private static bool _movie = false;

    public static void SetCameraSnapshot(string cameraSnapshot)
    {
        _cameraSnapshot = cameraSnapshot;
        UpdateCurrentSnapshot();
    }

    public static void SetSilent(bool silent)
    {
        _silence = silent;
        UpdateCurrentSnapshot();
    }

    public static void SetInMovie(bool inMovie)
    {
        _movie = inMovie;
        UpdateCurrentSnapshot();
    }

    public static void SetControlStateSnapshot(string controlStateSnapshot)
    {
        _controlStateSnapshot = controlStateSnapshot;
        UpdateCurrentSnapshot();
    }

    private static void UpdateCurrentSnapshot()
    {
        string snapshotToUse;
        int snapshotFadeTime;
        if (_silence)
        {
            snapshotToUse = SILENCE;
            // Only the silence snapshot fades, over 500 milliseconds, while the others switch at
            // once. For example, with silence on and control state X, SILENCE is applied, and
            // turning silence off switches to X.
            snapshotFadeTime = 500;
        }
        else if (_movie)
        {
            snapshotToUse = MOVIE;
            snapshotFadeTime = 0;
        }
        else
        {
            snapshotFadeTime = 0;
            if (!string.IsNullOrEmpty(_controlStateSnapshot))
            {
                snapshotToUse = _controlStateSnapshot;
            }
            else
            {
                snapshotToUse = _cameraSnapshot;
            }
        }

        // When the plugin is not initialized, the last snapshot stays unchanged, so the next
        // update tries again.
        if (!string.Equals(snapshotToUse, _lastSetSnapshot)
            && CriAtomPlugin.isInitialized)
        {
            CriAtomEx.ApplyDspBusSnapshot(snapshotToUse, snapshotFadeTime);
            _lastSetSnapshot = snapshotToUse;
        }
    }
}
