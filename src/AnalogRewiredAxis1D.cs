/// <summary>
/// A one-dimensional axis read from a Rewired axis.
/// </summary>
public class AnalogRewiredAxis1D : AbstractAxis<float>
{
	private readonly RewiredAxisStatePoller _poller;

	public AnalogRewiredAxis1D(RewiredAxisStatePoller poller)
	{
		_poller = poller;
	}

	protected override float Poll(float deltaTime)
	{
		return _poller.GetAxis();
	}
}
