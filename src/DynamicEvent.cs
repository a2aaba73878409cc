using UnityEngine;

/// <summary>
/// A scene-wired effect that hacks, doors, triggers and other events start or stop.
/// </summary>
public abstract class DynamicEvent : MonoBehaviour
{
	public abstract void StartEvent();

	public virtual void StopEvent()
	{
	}

	/// <summary>
	/// Starts each event of the list; a missing list or entry is skipped.
	/// </summary>
	public static void StartEvents(DynamicEvent[] events)
	{
		if (events == null)
		{
			return;
		}
		for (int i = 0; i < events.Length; i++)
		{
			if (events[i] != null)
			{
				events[i].StartEvent();
			}
		}
	}

	/// <summary>
	/// Stops each event of the list; a missing list or entry is skipped.
	/// </summary>
	public static void StopEvents(DynamicEvent[] events)
	{
		if (events == null)
		{
			return;
		}
		for (int i = 0; i < events.Length; i++)
		{
			if (events[i] != null)
			{
				events[i].StopEvent();
			}
		}
	}
}
