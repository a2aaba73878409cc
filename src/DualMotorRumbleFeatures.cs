/*
 * Rumble configuration asset for two-motor gamepads, loaded by RewiredWrapper on PC and PS4. It
 * holds four named events and a list of dynamic events keyed by id. Each event pairs two
 * square-wave oscillators with a duration in milliseconds. OnEnable copies the dynamic list into a
 * dictionary and then drops the list, so GetRumbleRequest works only after OnEnable has run.
 */
using UnityEngine;
using System.Collections.Generic;

public class DualMotorRumbleFeatures : ScriptableObject, IRumbleFeatures
{
	[System.Serializable]
	private class DualMotorRumbleRequest : IRumbleRequest
	{
		[Tooltip("Square wave oscillator for the large motor")]
		public SquareWaveOscillator largeMotor;
		
		[Tooltip("Square wave oscillator for the small motor")]
		public SquareWaveOscillator smallMotor;
		
		[Tooltip("Time the rumble event will last, in milliseconds")]
		public int duration;

		/// <summary>
		/// Writes the large motor to index 0 and the small motor to index 1, so values needs at
		/// least two slots; past the duration it writes nothing and returns false.
		/// </summary>
		public bool Evaluate(long runningTime, ref int[] values)
		{
			if (runningTime > duration)
			{
				return false;
			}

			values[0] = largeMotor.Evaluate(runningTime);
			values[1] = smallMotor.Evaluate(runningTime);

			return true;
		}

		public int Duration
		{
			get { return duration; }
		}
	}

	[System.Serializable]
	private class DualMotorDynamicRumbleRequest
	{
		[Tooltip("ID of the event, used elsewhere in the game to refer to this event.")]
		public string id;

		[Tooltip("Paramters of the rumble event. These are the same as the static events.")]
		public DualMotorRumbleRequest rumbleRequest;
	}

	[SerializeField]
	private DualMotorRumbleRequest hopeRunning;

	[SerializeField]
	private DualMotorRumbleRequest pepperSprayDischarge;

	[SerializeField]
	private DualMotorRumbleRequest taserDischarge;

	[SerializeField]
	private DualMotorRumbleRequest sleepGasDischarge;
	
	[SerializeField, Tooltip ("List of all dynamic rumble events. WARNING: Changes made during play mode will not take effect until you stop and start again.")]
	private List<DualMotorDynamicRumbleRequest> dynamicEvents;
	private Dictionary<string, DualMotorRumbleRequest> dynamicEventsDictionary;

	public IRumbleRequest HopeRunning
	{
		get { return hopeRunning; }
	}

	public IRumbleRequest PepperSprayDischarge
	{
		get { return pepperSprayDischarge; }
	}

	public IRumbleRequest TaserDischarge
	{
		get { return taserDischarge; }
	}

	public IRumbleRequest SleepGasDischarge
	{
		get { return sleepGasDischarge; }
	}
	
	public IRumbleRequest GetRumbleRequest(string id)
	{
		DualMotorRumbleRequest result;
		// An unknown id leaves result null, which RumbleThread.PostRequest ignores.
		dynamicEventsDictionary.TryGetValue(id, out result);
		return result;
	}
	
	void OnEnable()
	{
		dynamicEventsDictionary = new Dictionary<string, DualMotorRumbleRequest>();
		for (int i = 0; i < dynamicEvents.Count; ++i)
		{
			// With duplicate ids, the later list entry overwrites the earlier one.
			dynamicEventsDictionary[dynamicEvents[i].id] = dynamicEvents[i].rumbleRequest;
		}

		dynamicEvents = null;	//Don't need this anymore.
	}
}
