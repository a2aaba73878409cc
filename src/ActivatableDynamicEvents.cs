using System;
using UnityEngine;

/// <summary>
/// The events to start and to stop when a caller activates, and those for when it deactivates.
/// </summary>
[Serializable]
public class ActivatableDynamicEvents
{
	[SerializeField]
	private DynamicEvent[] activateOnActivate;

	[SerializeField]
	private DynamicEvent[] deactivateOnActivate;

	[SerializeField]
	private DynamicEvent[] activateOnDeactivate;

	[SerializeField]
	private DynamicEvent[] deactivateOnDeactivate;

	public void Activate()
	{
		DynamicEvent.StartEvents(activateOnActivate);
		DynamicEvent.StopEvents(deactivateOnActivate);
	}

	public void Deactivate()
	{
		DynamicEvent.StartEvents(activateOnDeactivate);
		DynamicEvent.StopEvents(deactivateOnDeactivate);
	}
}
