using UnityEngine;

/// <summary>
/// Profiler samples that are taken only in iOS builds; elsewhere the calls do nothing.
/// </summary>
public static class ProfileHelper
{
	public static void BeginiOSSample(string name)
	{
#if UNITY_IOS
		Profiler.BeginSample(name);
#endif
	}

	public static void EndiOSSample()
	{
#if UNITY_IOS
		Profiler.EndSample();
#endif
	}
}
