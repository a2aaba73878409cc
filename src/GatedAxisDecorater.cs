using System;

/// <summary>
/// Passes another axis through while the condition holds (always with no condition), and reads
/// neutral otherwise.
/// </summary>
public class GatedAxisDecorater<T> : AbstractAxis<T>
{
	private readonly AbstractAxis<T> _axis;
	private readonly Func<bool> _enableAxis;

	public GatedAxisDecorater(AbstractAxis<T> axis, Func<bool> enableAxis)
	{
		_axis = axis;
		_enableAxis = enableAxis;
	}

	protected override T Poll(float deltaTime)
	{
		_axis.Update(deltaTime);
		return (_enableAxis == null || _enableAxis()) ? _axis.Value : default(T);
	}
}
