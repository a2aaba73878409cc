using UnityEngine;

/// <summary>
/// Sets the priority of background loading from requests: any high-priority request wins, then
/// any low-priority one; with none it is the default.
/// </summary>
public static class ThreadPriorityManager
{
	private const ThreadPriority DefaultPriority = ThreadPriority.BelowNormal;

	private static readonly RequestCounter highPriorityRequest = CreateRequestCounter();
	private static readonly RequestCounter lowPriorityRequest = CreateRequestCounter();

	public static IRequestable HighPriorityRequest { get { return highPriorityRequest; } }
	public static IRequestable LowPriorityRequest { get { return lowPriorityRequest; } }

	private static RequestCounter CreateRequestCounter()
	{
		RequestCounter requestCounter = new RequestCounter();
		requestCounter.OnReceiveFirstRequest += UpdatePriority;
		requestCounter.OnReleaseLastRequest += UpdatePriority;
		return requestCounter;
	}

	private static void UpdatePriority()
	{
		if (highPriorityRequest.HasRequests())
		{
			Application.backgroundLoadingPriority = ThreadPriority.High;
		}
		else if (lowPriorityRequest.HasRequests())
		{
			Application.backgroundLoadingPriority = ThreadPriority.Low;
		}
		else
		{
			Application.backgroundLoadingPriority = DefaultPriority;
		}
	}
}
