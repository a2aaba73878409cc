/*
 * Adds satisfaction events to Interactable. Subclasses report their state through IsSatisfied,
 * raise OnSatisfied and OnNotSatisfied through the protected helpers, and must implement a reset.
 */
using System;
using UnityEngine;

public abstract class SatisfiableInteractable : Interactable, ISatisfiable
{
	//Event
    public event Action<SatisfiableInteractable> OnSatisfied;
	protected void HandleEventSatisfied()
    {
        if (OnSatisfied != null) { OnSatisfied(this); }
    }
	
	//Event
    public event Action<SatisfiableInteractable> OnNotSatisfied;
	protected void HandleEventNotSatisfied()
    {
        if (OnNotSatisfied != null) { OnNotSatisfied(this); }
    }
	
	public abstract void ResetToDefaultState();

    public abstract bool IsSatisfied();
}
