using System.Collections;
using UnityEngine;

/// <summary>
/// Waits for coroutines.
/// </summary>
public static class CoroutineUtil
{
    /// <summary>
    /// Waits this many seconds of real time, so it also ends while the game is paused.
    /// </summary>
    public static IEnumerator WaitForSecondsUnscaled(float seconds)
    {
        float end = Time.realtimeSinceStartup + seconds;
        while (Time.realtimeSinceStartup < end)
        {
            yield return null;
        }
    }
}
