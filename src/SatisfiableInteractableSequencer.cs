/*
 * Tracks whether a set of satisfiable interactables is satisfied in array order, firing one event
 * group per correct step and activating a shared event group when the last element is satisfied.
 * Awake subscribes to each element's satisfied and not-satisfied events, and OnDestroy
 * unsubscribes. A satisfaction out of order, or a not-satisfied report after progress has begun,
 * resets the whole sequence and returns every element to its default state. With the perma-satisfy
 * option set, completion locks the sequencer, so later reports only log a warning.
 */
using UnityEngine;

public class SatisfiableInteractableSequencer : MonoBehaviour
{
	[SerializeField] private SatisfiableInteractable[] _satisfiableInteractables;

	[SerializeField] private bool _permaSatisfyOnSatisfied;
	private bool _isPermaSatisfied;


	[SerializeField] private ActivatableDynamicEvents _activatableDynamicEvents;
	[SerializeField] private DynamicEvents _onElementSatisfiedDynamicEvents;
	[SerializeField] private DynamicEvents _onCompleteResetDynamicEvents;


	private bool _isActivated;

	/// <summary>
	/// Array index of the element that must be satisfied next; it equals the array length once the
	/// sequence is complete.
	/// </summary>
	private int _indexOfNextSatisfiable;

    private void Awake()
    {
		if(_satisfiableInteractables != null && _satisfiableInteractables.Length > 0)
		{
			int numSatisfiableInteractables = _satisfiableInteractables.Length;

			for(int i = 0; i < numSatisfiableInteractables; ++i)
			{
				_satisfiableInteractables[i].OnSatisfied += OnSatisfiableInteractableSatisfied;
				_satisfiableInteractables[i].OnNotSatisfied += OnSatisfiableInteractableNotSatisfied;
			}
		}
    }

    private void OnDestroy()
    {
		if(_satisfiableInteractables != null && _satisfiableInteractables.Length > 0)
		{
			int numSatisfiableInteractables = _satisfiableInteractables.Length;

			for(int i = 0; i < numSatisfiableInteractables; ++i)
			{
				if(_satisfiableInteractables[i] != null)
				{
					_satisfiableInteractables[i].OnSatisfied -= OnSatisfiableInteractableSatisfied;
					_satisfiableInteractables[i].OnNotSatisfied -= OnSatisfiableInteractableNotSatisfied;
				}
			}
		}
    }

    private void OnSatisfiableInteractableSatisfied(SatisfiableInteractable satisfiableInteractable)
    {
    	if(!_isPermaSatisfied)
    	{
    		// Example with three elements: satisfying element 0 and then 1 moves the index to 2,
    		// and satisfying element 2 next completes the sequence. Satisfying element 0 again
    		// instead resets it, as does any report after completion unless the sequencer is
    		// perma-satisfied.
    		if(_indexOfNextSatisfiable < _satisfiableInteractables.Length && _satisfiableInteractables[_indexOfNextSatisfiable] == satisfiableInteractable)
	    	{
	    		++_indexOfNextSatisfiable;

	    		if(_onElementSatisfiedDynamicEvents != null)
	    		{
	    			_onElementSatisfiedDynamicEvents.Activate();
	    		}

	    		if(_indexOfNextSatisfiable == _satisfiableInteractables.Length)
	    		{
	    			_isActivated = true;

	    			Activate();
	    			// Set after Activate, so the completion events fire before the lock applies.
	    			// With the option off, the sequence stays complete until a later report resets
	    			// it.
	    			_isPermaSatisfied = _permaSatisfyOnSatisfied;
	    		}
	    	}
	    	else
	    	{
	    		ResetSequence();
	    	}
    	}
    	else
    	{
    		Debug.LogWarning("[SatisfiableInteractableSequencer] OnSatisfiableInteractableSatisfied - Already encountered permanent satisfaction so we can't do anything.", this);
    	}
    }

    private void OnSatisfiableInteractableNotSatisfied(SatisfiableInteractable satisfiableInteractable)
    {
    	if(!_isPermaSatisfied)
    	{
    		// At index 0 nothing has progressed, so the reset events and element resets are
    		// skipped.
    		if(!IsAtSequenceStart())
    		{
    			ResetSequence();
    		}
    	}
    	else
    	{
    		Debug.LogWarning("[SatisfiableInteractableSequencer] OnSatisfiableInteractableNotSatisfied - Already encountered permanent satisfaction so we can't do anything.", this);
    	}
    }

    private void Activate()
    {
    	if(_activatableDynamicEvents != null)
    	{
    		_activatableDynamicEvents.Activate();
    	}
    }

    private void Deactivate()
    {
    	if(_activatableDynamicEvents != null)
    	{
    		_activatableDynamicEvents.Deactivate();
    	}
    }

    private bool IsAtSequenceStart()
    {
    	return _indexOfNextSatisfiable == 0;
    }

    private void ResetSequence()
    {
    	_isPermaSatisfied = false;

		_indexOfNextSatisfiable = 0;

		if(_onCompleteResetDynamicEvents != null)
		{
			_onCompleteResetDynamicEvents.Activate();
		}

		// If resetting an element raises its not-satisfied event, the index is already 0, so that
		// handler skips a second reset.
		int numSatisfiableInteractables = _satisfiableInteractables.Length;

		for(int i = 0; i < numSatisfiableInteractables; ++i)
		{
			_satisfiableInteractables[i].ResetToDefaultState();
		}

		// Deactivation happens only if completion actually activated the events, so a mid-sequence
		// reset leaves them untouched.
		if(_isActivated)
		{
			_isActivated = false;
			Deactivate();
		}
    }
}
