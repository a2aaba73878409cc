using UnityEngine;

/// <summary>
/// Two one-dimensional axes read together as x and y.
/// </summary>
public class AnalogAxis2D : AbstractAxis<Vector2>
{
	private readonly AbstractAxis<float> _x;
	private readonly AbstractAxis<float> _y;

	public AnalogAxis2D(AbstractAxis<float> x, AbstractAxis<float> y)
	{
		_x = x;
		_y = y;
	}

	protected override Vector2 Poll(float deltaTime)
	{
		_x.Update(deltaTime);
		_y.Update(deltaTime);
		return new Vector2(_x.Value, _y.Value);
	}
}
