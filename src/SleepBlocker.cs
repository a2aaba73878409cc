using UnityEngine;

/// <summary>
/// Keeps the device from sleeping while any blocker blocks. Each blocker counts once, however
/// often BlockSleep is called.
/// </summary>
public class SleepBlocker
{
    private static int blockingCount;

    private bool isBlocking;

    public void BlockSleep()
    {
        if (!isBlocking)
        {
            isBlocking = true;
            ++blockingCount;
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
        }
    }

    public void AllowSleep()
    {
        if (isBlocking)
        {
            isBlocking = false;
            --blockingCount;
            if (blockingCount == 0)
            {
                Screen.sleepTimeout = SleepTimeout.SystemSetting;
            }
        }
    }
}
