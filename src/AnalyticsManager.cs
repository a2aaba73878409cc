using UnityEngine;

/// <summary>
/// Reports the game's analytics events. Event names are colon-separated hierarchies such as
/// "Design:Combat:Confined:Cell01". No analytics service is linked in, so events go to the log.
/// </summary>
public static class AnalyticsManager
{
	private const string HierarchySeparator = ":";

	public static string GetAnalyticsStringFromHierarchy(params string[] hierarchy)
	{
		return string.Join(HierarchySeparator, hierarchy);
	}

	public static void NewEvent(string eventName)
	{
		Debug.Log("[AnalyticsManager] " + eventName);
	}

	public static void NewEvent(string eventName, float value)
	{
		Debug.Log("[AnalyticsManager] " + eventName + " = " + value);
	}

	public static void NewEvent(string eventName, Vector3 position)
	{
		Debug.Log("[AnalyticsManager] " + eventName + " at " + position);
	}
}
