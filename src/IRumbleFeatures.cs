/// <summary>
/// The rumble configuration: the named requests and the requests looked up by id.
/// </summary>
public interface IRumbleFeatures
{
	IRumbleRequest HopeRunning { get; }

	IRumbleRequest PepperSprayDischarge { get; }

	IRumbleRequest TaserDischarge { get; }

	IRumbleRequest SleepGasDischarge { get; }

	IRumbleRequest GetRumbleRequest(string id);
}
