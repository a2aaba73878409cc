using System;
using System.Collections.Generic;

/// <summary>
/// An input axis polled once a frame. The default value of T is neutral: OnInputBegin fires when
/// the axis leaves it, OnReceiveInput every frame it is away from it, OnReturnToNeutral when it
/// comes back.
/// </summary>
public abstract class AbstractAxis<T> : IUpdatable
{
	private T _value;
	private bool _receivingInput;

	public event Action<T> OnReceiveInput;

	public event Action OnInputBegin;

	public event Action OnReturnToNeutral;

	public T Value
	{
		get { return _value; }
	}

	public void Update(float deltaTime)
	{
		_value = Poll(deltaTime);
		if (!EqualityComparer<T>.Default.Equals(_value, default(T)))
		{
			if (!_receivingInput)
			{
				_receivingInput = true;
				if (OnInputBegin != null)
				{
					OnInputBegin();
				}
			}
			if (OnReceiveInput != null)
			{
				OnReceiveInput(_value);
			}
		}
		else if (_receivingInput)
		{
			_receivingInput = false;
			if (OnReturnToNeutral != null)
			{
				OnReturnToNeutral();
			}
		}
	}

	protected abstract T Poll(float deltaTime);
}
