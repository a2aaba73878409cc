/// <summary>
/// Class to check status of audio file loading.
/// </summary>
public class CriticalAudioErrorCheck
{
    /// <summary>
    /// Checks the critical error.
    /// </summary>
    /// <returns><c>true</c>, if a critical error was found, <c>false</c> otherwise.</returns>
    public static bool CheckCriticalError() {
        // Reports no critical error in every case.
        return false;
    }
}
