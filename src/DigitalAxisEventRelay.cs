using UnityEngine;

/// <summary>
/// 1 while any of its keys is held, else 0; OnInputBegin tells the start of a press.
/// </summary>
public class DigitalAxisEventRelay : AbstractAxis<float>
{
	private readonly KeyCode[] _keys;

	public DigitalAxisEventRelay(KeyCode[] keys)
	{
		_keys = keys;
	}

	protected override float Poll(float deltaTime)
	{
		return AnalogAxis1D.IsAnyKeyHeld(_keys) ? 1f : 0f;
	}
}
