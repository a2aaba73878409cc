using UnityEngine;

/// <summary>
/// Limits another two-dimensional axis to the unit circle, so diagonals are no longer than one.
/// </summary>
public class AnalogUnitCircleClamper : AbstractAxis<Vector2>
{
	private readonly AbstractAxis<Vector2> _axis;

	public AnalogUnitCircleClamper(AbstractAxis<Vector2> axis)
	{
		_axis = axis;
	}

	protected override Vector2 Poll(float deltaTime)
	{
		_axis.Update(deltaTime);
		Vector2 value = _axis.Value;
		return value.sqrMagnitude > 1f ? value.normalized : value;
	}
}
