/*
 * A configuration that produces no rumble: the named events are null, which PostRequest drops, and
 * every id maps to one shared zero-duration request.
 */
using UnityEngine;

public class DefaultRumblefeatures : IRumbleFeatures
{
	private DefaultRumbleRequest cache = new DefaultRumbleRequest();
	
	public IRumbleRequest HopeRunning
	{
		get { return null; }
	}
	
	public IRumbleRequest PepperSprayDischarge
	{
		get { return null; }
	}
	
	public IRumbleRequest TaserDischarge
	{
		get { return null; }
	}
	
	public IRumbleRequest SleepGasDischarge
	{
		get { return null; }
	}
	
	public IRumbleRequest GetRumbleRequest(string id)
	{
		return cache;
	}
}
