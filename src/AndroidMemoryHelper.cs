/*
 * Reads the Android SDK level and total RAM once through JNI when the class is first used. It also
 * reports free disk space under the app's persistent data path, querying it again at most once per
 * cache interval. A failed JNI lookup leaves SDK and total memory at 0, and a failed disk query
 * reports 0 until the next refresh. The disk query picks its Android call by the cached SDK level,
 * so an SDK of 0 takes the block-count path.
 */
using UnityEngine;

public static class AndroidMemoryHelper
{
	private static int s_sdk;
	private static long s_totalMem;
	private static float s_cacheInterval = 10.0f; // Cache Info for 10 seconds, to avoid JNI caling

	// Memory
	private static float s_lastMemCheck = -10;
	private static long s_lastPss = 0;

	// Disk
	private static float s_lastDiskCheck = float.NegativeInfinity;
	private static long s_lastDiskSpace = 0;

	static AndroidMemoryHelper() {
		s_sdk = 0;
		s_totalMem = 0;
		try
		{
			using (var version = new AndroidJavaClass("android.os.Build$VERSION"))
			{
				s_sdk = version.GetStatic<int>("SDK_INT");
			}
			if (s_sdk >= 16) {
				using (AndroidJavaClass UnityPlayer = new AndroidJavaClass( "com.unity3d.player.UnityPlayer" ))
				{
					using (AndroidJavaObject currentActivity = UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
					{
						using(var actManager = currentActivity.Call<AndroidJavaObject>("getSystemService", "activity"))
						{
							using (AndroidJavaObject memInfo = new AndroidJavaObject("android.app.ActivityManager$MemoryInfo"))
							{
								actManager.Call("getMemoryInfo", memInfo);
								// totalMem is in bytes, so shifting right by 20 gives MiB. For
								// example, 3,221,225,472 >> 20 = 3072, the same MB unit as the
								// fallback below.
								s_totalMem = memInfo.Get<long>("totalMem") >> 20;
							}
						}
					}
				}
			} else {
				s_totalMem = SystemInfo.systemMemorySize;
			}
		}
		catch (AndroidJavaException e)
		{
			Debug.LogException(e);
			s_sdk = 0;
			s_totalMem = 0;
		}
	}
	
	public static int SDK
	{
		get
		{
			return s_sdk;
		}
	}
	
	public static long TotalMemory
	{
		get
		{
			return s_totalMem;
		}
	}
	
	/// <summary>
	/// The new interval is compared against the last check time on the next call, so it can shorten
	/// or lengthen the wait already under way.
	/// </summary>
	public static void SetCacheInterval(float interval)
	{
		s_cacheInterval = interval;
	}
	
	public static long GetTotalPss() {
		return 0;
	}

	public static long GetAvailableBytes() {
		// Starting at negative infinity makes the first call query every time. The timestamp is
		// set before the query, so a failure also holds its 0 for the full interval.
		if (Time.realtimeSinceStartup >= s_lastDiskCheck + s_cacheInterval) {
			s_lastDiskCheck = Time.realtimeSinceStartup;
			try {
				using (var stat = new AndroidJavaObject("android.os.StatFs", Application.persistentDataPath))
				{
					if (SDK >= 18) {
						s_lastDiskSpace = stat.Call<long>("getAvailableBytes");
					} else {
						// Both factors are widened to long before multiplying: 1,000,000 blocks of
						// 4096 bytes is 4,096,000,000, past the int limit.
						s_lastDiskSpace = (long)stat.Call<int>("getAvailableBlocks") * (long)stat.Call<int>("getBlockSize");
					}
				}
			} catch (AndroidJavaException e)
			{
				Debug.LogException(e);
				s_lastDiskSpace = 0;
			}
		}
		return s_lastDiskSpace;
	}
}
