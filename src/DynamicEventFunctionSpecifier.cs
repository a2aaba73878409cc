using System;
using UnityEngine;

/// <summary>
/// One dynamic event and which of its functions, start or stop, a caller runs.
/// </summary>
[Serializable]
public class DynamicEventFunctionSpecifier
{
	public enum Function
	{
		Start,
		Stop
	}

	[SerializeField]
	private DynamicEvent dynamicEvent;

	[SerializeField]
	private Function functionToCall;

	public bool HasSetDynamicEvent()
	{
		return dynamicEvent != null;
	}

	public void CallSpecifiedFunction()
	{
		if (dynamicEvent == null)
		{
			return;
		}
		if (functionToCall == Function.Start)
		{
			dynamicEvent.StartEvent();
		}
		else
		{
			dynamicEvent.StopEvent();
		}
	}

	public void InvertFunctionToCall()
	{
		functionToCall = (functionToCall == Function.Start) ? Function.Stop : Function.Start;
	}
}
