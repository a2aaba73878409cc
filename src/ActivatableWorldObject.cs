/*
 * Toggles an activated state on each interaction, which drives optional activatable events and the
 * base class's satisfied and not-satisfied handlers. Once satisfied, the object can fire an
 * alternative event instead of toggling, and it can lock itself permanently. ResetToDefaultState
 * clears the lock and deactivates the object if it is active.
 */
using UnityEngine;

public class ActivatableWorldObject : SatisfiableInteractable
{
	[SerializeField]
	private ActivatableDynamicEvents _activatableDynamicEvents;

	[SerializeField]
	[HideInInspector]
	private DynamicEvent _alternativeDynamicEvent;

	[SerializeField]
	private bool _permaSatisfyOnSatisfied;

	private bool _isPermaSatisfied;

	private bool _isActivated;

	[HideInInspector]
	[SerializeField]
	private bool _useAlternateEventOnSatisfied;

	public DynamicEvent AlternativeDynamicEvent
	{
		get
		{
			return _alternativeDynamicEvent;
		}

		set
		{
			_alternativeDynamicEvent = value;
		}
	}

	public bool UseAlternativeEventOnSatisfied
	{
		get
		{
			return _useAlternateEventOnSatisfied;
		}

		set
		{
			_useAlternateEventOnSatisfied = value;
		}
	}

	public override bool CanInteract()
	{
		return !_isPermaSatisfied;
	}

	public override void Interact()
	{
		if (CanInteract())
		{
			// When the object is activated and the alternate flag is set, interacting fires the
			// alternative event and leaves the activated state as it is. The object then can't be
			// toggled off.
			if (IsSatisfied() && _useAlternateEventOnSatisfied)
			{
				RunAlternativeEvent();
			}
			else
			{
				_isActivated = !_isActivated;

				if (_isActivated)
				{
					Activate();
				}
				else
				{
					Deactivate();
				}
			}
		}
	}

	private void RunAlternativeEvent()
	{
		if (_alternativeDynamicEvent != null)
		{
			_alternativeDynamicEvent.StartEvent();
		}
	}

	private void Activate()
	{
		// Only activation sets the permanent lock, and only when configured to. While it is set,
		// CanInteract is false, so Interact does nothing until a reset.
		_isPermaSatisfied = _permaSatisfyOnSatisfied;

		if (_activatableDynamicEvents != null)
		{
			_activatableDynamicEvents.Activate();
		}

		HandleEventSatisfied();
	}

	private void Deactivate()
	{
		if (_activatableDynamicEvents != null)
		{
			_activatableDynamicEvents.Deactivate();
		}

		HandleEventNotSatisfied();
	}

	public override void ResetToDefaultState()
	{
		_isPermaSatisfied = false;

		if (_isActivated)
		{
			_isActivated = false;
			Deactivate();
		}
	}

	public override bool IsSatisfied()
	{
		return _isActivated;
	}
}
