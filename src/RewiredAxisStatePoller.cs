using Rewired;

/// <summary>
/// Reads one named axis of a Rewired player; 0 without a player.
/// </summary>
public class RewiredAxisStatePoller
{
	private readonly Player _player;
	private readonly string _axisName;

	public RewiredAxisStatePoller(Player player, string axisName)
	{
		_player = player;
		_axisName = axisName;
	}

	public float GetAxis()
	{
		return _player != null ? _player.GetAxis(_axisName) : 0f;
	}
}
