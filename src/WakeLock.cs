/*
 * Keeps an Android device awake by holding a PowerManager wake lock created through Unity's Java
 * bridge. getwakelock builds the lock on first use and caches it in a static field. DisableSleep
 * acquires it and EnableSleep releases it, each checking isHeld first, so repeated calls never
 * stack acquisitions.
 */
using UnityEngine;

public static class WakeLock
{
    private static AndroidJavaObject wakelock = null;

    // some inspiration for this script came from
    // http://answers.unity3d.com/questions/294407/possible-to-disable-timeoutandroid-sleep.html

    private static AndroidJavaObject getwakelock()
    {
        if (wakelock == null)
        {
            // These using blocks dispose only the temporary Java references; the wake lock itself
            // stays referenced by the static field.
            using (AndroidJavaClass player = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (AndroidJavaObject currentActivity = player.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    using (AndroidJavaObject service = currentActivity.Call<AndroidJavaObject>("getSystemService", "power"))
                    {
                        const int FlagOnAfterRelease = 0x20000000;
                        const int LEVEL_BRIGHT_WAKE_LOCK = 0x0000000a;
                        wakelock = service.Call<AndroidJavaObject>("newWakeLock", LEVEL_BRIGHT_WAKE_LOCK | FlagOnAfterRelease, "Unity");
                    }
                }
            }
        }
        return wakelock;
    }

    public static void DisableSleep()
    {
        if (!getwakelock().Call<bool>("isHeld", new object[] { }))
        {
            getwakelock().Call("acquire", new object[] { });
        }
    }

    public static void EnableSleep()
    {
        if (getwakelock().Call<bool>("isHeld", new object[] { }))
        {
            getwakelock().Call("release", new object[] { });
        }
    }
}
