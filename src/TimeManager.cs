using UnityEngine;
using System;

/// <summary>
/// The singleton class responsible for managing time scaling effects.
/// To get the unscaled game time, please use the Time.realtimeSinceStartup.
/// </summary>
public static class TimeManager
{
	/// <summary>
	/// The play speed.
	/// </summary>
	public enum PlaySpeed
	{
		/// <summary>
		/// The default speed.
		/// </summary>
		DEFAULT_SPEED,
		/// <summary>
		/// The slow motion speed.
		/// </summary>
		SLOW_MODE,
		/// <summary>
		/// The pause mode.
		/// </summary>
		PAUSE_MODE
	}

	/// <summary>
	/// The delegate for listening to play speed changed event.
	/// Please be noted that the function will be run within the gameobject's any
	/// lifecycle functions, including Awake() and Start().
	/// </summary>
	public delegate void OnPlaySpeedChangeEventHandler(PlaySpeed newSpeed);

	/// <summary>
	/// The delegate for listening to play speed changed event.
	/// Prior the delegate above, this function is *guarranted* to be run later
	/// than those were registered through the RegisterOnPlaySpeedChangedCallback
	/// function.
	/// </summary>
	public delegate void LateOnPlaySpeedChangeEventHandler(PlaySpeed newSpeed);

	/// <summary>
	/// The callback to call when the play speed is changed.
	/// </summary>
	private static event OnPlaySpeedChangeEventHandler OnPlaySpeedChange;

	/// <summary>
	/// The callback to call when the play speed is changed.
	/// Prior the OnPlaySpeedChange event handler, this callback is *guarranted* to be run later
	/// than those were registered through the usual OnPlaySpeedChangeEventHandler delegate.
	/// </summary>
	private static event LateOnPlaySpeedChangeEventHandler LateOnPlaySpeedChange;

	[Obsolete("This proprty is obsolete. It was a workaround for a Unity 4 beta bug.", true)]
	public static bool PhysicsRunning
	{
		get
		{
			return true;
		}
	}

	/// <summary>
	/// Gets the current play speed.
	/// </summary>
	/// <value>The current play speed.</value>
	public static PlaySpeed CurrentPlaySpeed
	{
		get
		{
			return _playSpeed;
		}
	}

	/// <summary>
	/// The internal member to store the current play speed.
	/// </summary>
	private static PlaySpeed _playSpeed;

	/// <summary>
	/// Pitch offset in cents for the current time scale: 3986 * log10(scale), where 3986 ≈ 1200 /
	/// log10(2). For example, a scale of 0.5 gives about -1200, one octave down. It is only updated
	/// for scales above zero.
	/// </summary>
	static float cents;

	/// <summary>
	/// Counted requests. When both counters hold requests, pause wins over slow.
	/// </summary>
	static readonly RequestCounter requestSlow;
	static readonly RequestCounter requestPause;

	public static IRequestable RequestSlow { get { return requestSlow; } }
	public static IRequestable RequestPause { get { return requestPause; } }
	public static float Cents { get{ return cents; } }

	/// <summary>
	/// Both counters recompute the speed only on their first request and on their last release.
	/// Requests in between change nothing until the count drops back to zero.
	/// </summary>
	static TimeManager()
	{
		requestPause = new RequestCounter();
		requestPause.OnReceiveFirstRequest += UpdateTimescaleBasedOnRequests;
		requestPause.OnReleaseLastRequest += UpdateTimescaleBasedOnRequests;

		requestSlow = new RequestCounter();
		requestSlow.OnReceiveFirstRequest += UpdateTimescaleBasedOnRequests;
		requestSlow.OnReleaseLastRequest += UpdateTimescaleBasedOnRequests;
	}

	public static float GetRealtimeDeltaTime()
	{
		return RealtimeDeltaTime;
	}

	public static float RealtimeDeltaTime
	{
		get
		{
			// Returns zero while focus forces a pause, so code driven by real time stops as well.
			return ApplicationFocus.PauseForced ? 0f : Time.unscaledDeltaTime;
		}
	}

	public static float CappedRealtimeDeltaTime
	{
		get
		{
			// Capped at Time.maximumDeltaTime, so one long frame cannot produce an oversized step.
			return Mathf.Min( RealtimeDeltaTime, Time.maximumDeltaTime );
		}
	}

	static void UpdateTimescaleBasedOnRequests()
	{
		// Pause is checked first. Releasing the last pause falls back to slow if slow requests
		// remain.
		if( requestPause.HasRequests() )
		{
			SetPlaySpeed( PlaySpeed.PAUSE_MODE );
		}
		else if( requestSlow.HasRequests() )
		{
			SetPlaySpeed( PlaySpeed.SLOW_MODE );
		}
		else
		{
			SetPlaySpeed( PlaySpeed.DEFAULT_SPEED );
		}
	}

	/// <summary>
	/// Sets the play speed.
	/// </summary>
	/// <param name="playSpeed">Play speed.</param>
	public static void SetPlaySpeed( PlaySpeed playSpeed )
	{
		// Stored before the scale changes and the callbacks run, so listeners reading
		// CurrentPlaySpeed see the new value.
		_playSpeed = playSpeed;
		
		switch(playSpeed)
		{
			case PlaySpeed.DEFAULT_SPEED:
				SetGlobalTimeScale( TimeScales.DefaultTimeScale );
				break;
			case PlaySpeed.PAUSE_MODE:
				SetGlobalTimeScale( TimeScales.PauseTimeScale );
				break;
			case PlaySpeed.SLOW_MODE:
			// Any unlisted enum value is treated as slow motion.
			default:
				SetGlobalTimeScale( TimeScales.SlowMotionTimeScale );
				break;
		}
		
		// Normal listeners always run before late ones, which is the ordering the late delegate
		// relies on. Both run even when the same speed is set again.
		if(OnPlaySpeedChange != null)
		{
			OnPlaySpeedChange(playSpeed);
		}

		if(LateOnPlaySpeedChange != null)
		{
			LateOnPlaySpeedChange(playSpeed);
		}
	}

	///<summary>
	/// Restores the play speed to the state before last set.
	/// (For example,
	/// SetPlaySpeed( PlaySpeed.SLOW_MODE );
	/// SetPlaySpeed( PlaySpeed.PAUSE_MODE );
	/// RestorePreviousPlaySpeed();
	/// the result would be:  SLOW_MODE
	/// 
	/// or
	/// SetPlaySpeed( PlaySpeed.SLOW_MODE );
	/// RestorePreviousPlaySpeed();
	/// the result would be:  DEFAULT_SPEED
	/// )
	/// </summary>
	[Obsolete("This method is obsolete. Please use the RequestCounter instead.", true)]
	public static void RestorePreviousPlaySpeed()
	{
	}

	/// <summary>
	/// Checks whether the game is current set to pause mode.
	/// </summary>
	/// <returns><c>true</c>, if game is set to pause mode, <c>false</c> otherwise.</returns>
	public static bool IsGamePaused()
	{
		// Reads the engine's Time.timeScale rather than _playSpeed, so it also reflects
		// DebugSetGlobalTimeScale.
		return ( Time.timeScale < Mathf.Epsilon );
	}

	/// <summary>
	/// The function to set global time scale.
	/// This is manily because the time scale cannot set smaller or bigger than certain wanted value
	/// </summary>
	/// <param name="targetScale">The target time scale we want to set to.</param>
	static void SetGlobalTimeScale( float targetScale )
	{
		// Negative targets become 0 and larger ones become MaxTimeScale.
		targetScale = Mathf.Clamp( targetScale, 0.0f, TimeScales.MaxTimeScale );
		
		Time.timeScale = targetScale;
		
		// Skipped at zero because log10(0) is negative infinity. During a pause, cents keeps its
		// last non-zero value.
		if(targetScale > Mathf.Epsilon)
		{
			cents = 3986 * Mathf.Log10( targetScale );
		}
	}

	/// <summary>
	/// Sets the global time scale. Only for debug purpose, not reflecting the status of TimeManager
	/// </summary>
	public static void DebugSetGlobalTimeScale( float targetScale )
	{
		targetScale = Mathf.Clamp( targetScale, 0.0f, TimeScales.MaxTimeScale );

		Time.timeScale = targetScale;
	}

	/// <summary>
	/// Up the time scale. Comparing with the values obtain fromm TimeScales.Values, find the value just above the current time scale.
	/// (For example, current timescale is 0.13  and all values obtain from TimeScales.Values are 0.08, 0.13 ,0.15, 0.21
	/// then 0.15 is called up)
	/// </summary>
	public static void DebugUpTimeScale()
	{
		// Stops one short of the end so that i + 1 stays in range. If the scale matches no entry,
		// or matches the last one, nothing changes.
		for( int i = 0; i < TimeScales.Values.Length - 1; i++ )
		{
			if( MathAux.Approx(Time.timeScale, TimeScales.Values[ i ] ) )
			{
				// Set the timescale to the next time scale when approximate
				Time.timeScale = TimeScales.Values[ i + 1 ];
				break;
			}
		}
	}

	/// <summary>
	/// Down the time scale. Comparing with the values obtain fromm TimeScales.Values, find the value just under the current time scale.
	/// (For example, current timescale is 0.13  and all values obtain from TimeScales.Values are 0.08, 0.13 ,0.15, 0.21
	/// then 0.08 is called up)
	/// </summary>
	public static void DebugDownTimeScale()
	{
		// Stops at 1 so that i - 1 stays in range. If the scale matches no entry, or matches the
		// first one, nothing changes.
		for( int i = TimeScales.Values.Length - 1; i > 0; i-- )
		{
			if( MathAux.Approx(Time.timeScale, TimeScales.Values[ i ] ) )
			{
				// Set the timescale to the previous time scale when approximate
				Time.timeScale = TimeScales.Values[ i - 1 ];
				break;
			}
		}
	}

	/// Adds a callback function so that when the speed change event triggers, this function will get called
	/// see OnPlaySpeedChangeEventHandler
	public static void RegisterOnPlaySpeedChangedCallback( OnPlaySpeedChangeEventHandler function )
	{
		// Null delegates are ignored here and in the other register and unregister methods.
		if (function != null)
		{
			OnPlaySpeedChange += function;
		}
	}

	/// Removes the delegate from the callback chain
	/// see OnPlaySpeedChangeEventHandler
	public static void UnregisterOnPlaySpeedChangedCallback( OnPlaySpeedChangeEventHandler function )
	{
		if (function != null)
		{
			OnPlaySpeedChange -= function;
		}
	}

	/// @copydoc RegisterOnPlaySpeedChangedCallback
	/// see LateOnPlaySpeedChangeEventHandler
	public static void RegisterLateOnPlaySpeedChangedCallback(LateOnPlaySpeedChangeEventHandler function)
	{
		if (function != null)
		{
			LateOnPlaySpeedChange += function;
		}
	}
	
	/// @copydoc UnregisterOnPlaySpeedChangedCallback
	/// see LateOnPlaySpeedChangeEventHandler
	public static void UnregisterLateOnPlaySpeedChangedCallback(LateOnPlaySpeedChangeEventHandler function)
	{
		if (function != null)
		{
			LateOnPlaySpeedChange -= function;
		}
	}
}
