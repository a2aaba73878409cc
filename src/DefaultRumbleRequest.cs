/*
 * A zero-duration request, which RumbleThread removes on its first tick without calling Evaluate.
 */
using UnityEngine;

public class DefaultRumbleRequest : IRumbleRequest
{
	public bool Evaluate(long runningTime, ref int[] values)
	{
		return false;
	}

	public int Duration
	{
		get { return 0; }
	}
}
