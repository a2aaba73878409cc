// Stand-in for NGUI's RealTime: the engine clock without time scale, so UI runs while the game is paused.
using UnityEngine;

public static class RealTime
{
	public static float time
	{
		get { return Time.unscaledTime; }
	}

	public static float deltaTime
	{
		get { return Time.unscaledDeltaTime; }
	}
}
