using System;
using UnityEngine;

/// <summary>
/// The events to start and to stop when a caller activates.
/// </summary>
[Serializable]
public class DynamicEvents
{
	[SerializeField]
	private DynamicEvent[] activateOnActivate;

	[SerializeField]
	private DynamicEvent[] deactivateOnActivate;

	public void Activate()
	{
		DynamicEvent.StartEvents(activateOnActivate);
		DynamicEvent.StopEvents(deactivateOnActivate);
	}
}
