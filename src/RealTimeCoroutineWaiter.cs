using UnityEngine;

/// <summary>
/// Waits in a coroutine on real time, so pausing or slowing the game does not stretch the wait:
/// StartTimer, then yield while Iterate returns true.
/// </summary>
public struct RealTimeCoroutineWaiter
{
	private float startTime;
	private float duration;

	public float TimeSinceStart
	{
		get { return Time.unscaledTime - startTime; }
	}

	public void StartTimer(float duration)
	{
		this.duration = duration;
		startTime = Time.unscaledTime;
	}

	/// <summary>
	/// True while the time has not yet run out.
	/// </summary>
	public bool Iterate()
	{
		return TimeSinceStart < duration;
	}
}
