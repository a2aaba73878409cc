using UnityEngine;

/// <summary>
/// An analog axis from keys: moves toward 1 while a positive key is held, -1 for a negative key
/// and 0 for none or both, at speed units per second.
/// </summary>
public class AnalogAxis1D : AbstractAxis<float>
{
	private readonly KeyCode[] _positiveKeys;
	private readonly KeyCode[] _negativeKeys;
	private readonly float _speed;
	private float _current;

	public AnalogAxis1D(KeyCode[] positiveKeys, KeyCode[] negativeKeys, float speed)
	{
		_positiveKeys = positiveKeys;
		_negativeKeys = negativeKeys;
		_speed = speed;
	}

	protected override float Poll(float deltaTime)
	{
		float target = (IsAnyKeyHeld(_positiveKeys) ? 1f : 0f) - (IsAnyKeyHeld(_negativeKeys) ? 1f : 0f);
		_current = Mathf.MoveTowards(_current, target, _speed * deltaTime);
		return _current;
	}

	public static bool IsAnyKeyHeld(KeyCode[] keys)
	{
		if (keys != null)
		{
			for (int i = 0; i < keys.Length; ++i)
			{
				if (Input.GetKey(keys[i]))
				{
					return true;
				}
			}
		}
		return false;
	}
}
