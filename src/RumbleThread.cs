/*
 * Background thread that drives gamepad vibration. Other threads queue IRumbleRequest objects, and
 * about every UpdateInterval milliseconds the loop evaluates each active request, takes the
 * per-motor maximum and sends it to player 0's first joystick. The request list and the motor
 * arrays are shared under lockObj. Requests are processed only after Start has run, and
 * application quit sets stopRequested, which ends the loop.
 */
using UnityEngine;
using System.Collections.Generic;
using Rewired;
using System.Threading;
using System.Diagnostics;

public class RumbleThread
{
	struct OngoingRumbleEvent
	{
		public IRumbleRequest param;
		/// <summary>
		/// -1 marks a posted request whose start time is set on the next tick.
		/// </summary>
		public long startTime;
	}
	
	private Thread actualThread;
	/// <summary>
	/// One slot per motor, which Apply divides by 255; Initialize gives two slots on PC and PS4 and
	/// none elsewhere.
	/// </summary>
	private int[] values;
	private int[] scratchValues;
	private object lockObj = new object();
	private volatile bool stopRequested = false;
	private List<OngoingRumbleEvent> rumbleEvents = new List<OngoingRumbleEvent>();
	private int updateInterval = 33;
	
	public int UpdateInterval
	{
		get { return updateInterval; }
		set { updateInterval = value; }
	}
	
	public RumbleThread()
	{
		actualThread = new Thread(new ThreadStart(Main));
		actualThread.Name = "Rumble Thread";
		// A background thread, so it does not keep the process alive at exit.
		actualThread.IsBackground = true;
	}

	public void PostRequest(IRumbleRequest request)
	{
		if (request != null)
		{
			lock (lockObj)
			{
				rumbleEvents.Add(new OngoingRumbleEvent { param = request, startTime = -1 });
			}
		}
	}

	public void Start()
	{
		if (actualThread.ThreadState == System.Threading.ThreadState.Unstarted)
		{
			// The arrays must be sized before the thread starts reading them.
			Initialize();
			Application.quitting += OnApplicationQuitting;
			actualThread.Start();
		}
	}

	private void OnApplicationQuitting()
	{
		Application.quitting -= OnApplicationQuitting;
		stopRequested = true;
	}

	public bool IsStarted()
	{
		return (actualThread.ThreadState != System.Threading.ThreadState.Unstarted);
	}
	
	private void Main()
	{
		Stopwatch stopwatch = new Stopwatch();
		stopwatch.Start();
		long prevTime = stopwatch.ElapsedMilliseconds;
		
		while (!stopRequested)
		{
			prevTime = stopwatch.ElapsedMilliseconds;

			lock (lockObj)
			{
				long now = stopwatch.ElapsedMilliseconds;

				//Zero out values before applying new results for this frame
				for (int i = 0; i < values.Length; ++i)
				{
					values[i] = 0;
				}
				
				for (int i = 0; i < rumbleEvents.Count; ++i)
				{
					for (int j = 0; j < values.Length; ++j)
					{
						scratchValues[j] = 0;
					}
					
					OngoingRumbleEvent ongoingEvent = rumbleEvents[i];
					// Example: a request with Duration 100 first seen at 1000 ms is evaluated on
					// ticks up to 1100 and removed on the first tick after that; zero-duration
					// requests are removed without being evaluated.
					if (ongoingEvent.startTime == -1 && ongoingEvent.param.Duration > 0)
					{
						ongoingEvent.startTime = now;
						rumbleEvents[i] = ongoingEvent;
					}
					
					if (ongoingEvent.param.Duration == 0 || now - ongoingEvent.startTime > ongoingEvent.param.Duration)
					{
						rumbleEvents.RemoveAt(i);
						--i;
					}
					else
					{
						ongoingEvent.param.Evaluate(now - ongoingEvent.startTime, ref scratchValues);

						//Take the max of each motor value
						for (int j = 0; j < values.Length; ++j)
						{
							// Overlapping requests do not add up: motor values of 200 and 120 give
							// 200.
							values[j] = Mathf.Max(values[j], scratchValues[j]);
						}
					}
				}
				
				//Apply results
				if (!stopRequested)
				{
					// Runs on every tick, so once the list is empty the zeroed values stop the
					// motors.
					Apply();
				}
			}
			
			// Sleeps for the rest of the interval: with 33 ms and 5 ms of work it sleeps 28 ms,
			// and an overrun sleeps 0.
			int sleepTime = (int) (updateInterval - stopwatch.ElapsedMilliseconds + prevTime);
			Thread.Sleep(sleepTime > 0 ? sleepTime : 0);
		}
	}
	
	private void Initialize()
	{
		switch (PlatformVersioningSystem.BuildPlatformUtil.GetPlatform())
		{
			case PlatformVersioningSystem.BuildPlatform.PC:
			case PlatformVersioningSystem.BuildPlatform.PS4:
				values = new int[2];
				break;
			default:
				values = new int[0];
				break;
		}

		scratchValues = new int[values.Length];
	}
	
	private void Apply()
	{
		switch (PlatformVersioningSystem.BuildPlatformUtil.GetPlatform())
		{
			case PlatformVersioningSystem.BuildPlatform.PC:
			case PlatformVersioningSystem.BuildPlatform.PS4:
				Rewired.Player player = ReInput.players.GetPlayer(0);
				if (player != null && player.controllers.joystickCount > 0)
				{
					Joystick joystick = player.controllers.Joysticks[0];
					if (joystick != null && joystick.supportsVibration)
					{
						// A motor value of 255 gives full strength and 128 about half.
						joystick.SetVibration(values[0] / 255f, values[1] / 255f);
					}
				}

				break;
		}
	}
}
