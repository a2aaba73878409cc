/*
 * Adds key repeat to Rewired players: a press reports true on its first frame, again when the hold
 * time crosses firstInterval, and then once per interval. The negative variants do the same for
 * the negative side of an axis action. The short overloads read both intervals from
 * RewiredWrapper.Instance.Configuration, so they need the wrapper and its configuration.
 */
using UnityEngine;
using Rewired;

static class RewiredExtensions
{
	public static bool RepeatingButtonPressEx(this Rewired.Player player, string action, float firstInterval, float interval)
	{
		if (player.GetButtonDown(action))
		{
			return true;
		}

		if (player.GetButton(action))
		{
			float pressTime = player.GetButtonTimePressed(action);
			if (pressTime >= firstInterval)
			{
				// True only on the frame the hold crosses firstInterval, taking RealTime.deltaTime
				// as the time since the previous frame.
				if (pressTime - RealTime.deltaTime < firstInterval)
				{
					return true;
				}
				else
				{
					// Fires when the remainder wraps. With firstInterval 0.5, interval 0.1 and a
					// step of 0.016, a hold of 0.603 gives 0.003 against 0.087 (true), while 0.59
					// gives 0.09 against 0.074 (false).
					pressTime -= firstInterval;
					return ((pressTime % interval) < ((pressTime - RealTime.deltaTime) % interval));
				}
			}
		}

		return false;
	}

	public static bool RepeatingButtonPressEx(this Rewired.Player player, string action)
	{
		float firstInterval = RewiredWrapper.Instance.Configuration.buttonRepeatFirstInterval;
		float interval = RewiredWrapper.Instance.Configuration.buttonRepeatInterval;

		return RepeatingButtonPressEx(player, action, firstInterval, interval);
	}

	public static bool RepeatingNegativeButtonPressEx(this Rewired.Player player, string action, float firstInterval, float interval)
	{
		if (player.GetNegativeButtonDown(action))
		{
			return true;
		}

		if (player.GetNegativeButton(action))
		{
			float pressTime = player.GetNegativeButtonTimePressed(action);
			if (pressTime >= firstInterval)
			{
				if (pressTime - RealTime.deltaTime < firstInterval)
				{
					return true;
				}
				else
				{
					pressTime -= firstInterval;
					return ((pressTime % interval) < ((pressTime - RealTime.deltaTime) % interval));
				}
			}
		}

		return false;
	}

	public static bool RepeatingNegativeButtonPressEx(this Rewired.Player player, string action)
	{
		float firstInterval = RewiredWrapper.Instance.Configuration.buttonRepeatFirstInterval;
		float interval = RewiredWrapper.Instance.Configuration.buttonRepeatInterval;

		return RepeatingNegativeButtonPressEx(player, action, firstInterval, interval);
	}
}
