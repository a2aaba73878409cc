/*
 * Fires its DynamicEvents and both interaction events on each permitted Interact. With _isOneUse
 * set, only the first call works until ResetToDefaultState runs.
 */
using UnityEngine;

public class InteractableWorldObject : SatisfiableInteractable
{
	[SerializeField] private DynamicEvents _dynamicEvents;
    [SerializeField] private bool _isOneUse;

    private bool _isPermaUsed = false;
	private bool _hasBeenInteractedWith = false;

    public override bool CanInteract()
    {
        return !_isPermaUsed;
    }

    public override void Interact()
    {
        if (CanInteract())
        {
            _isPermaUsed = _isOneUse;

            if (_dynamicEvents != null)
            {
                _dynamicEvents.Activate();
            }

            _hasBeenInteractedWith = true;
			
			HandleEventInteracted();
			// OnSatisfied is raised on every successful interaction, not just the first.
			HandleEventSatisfied();
        }
    }

    public override bool IsSatisfied()
    {
        return _hasBeenInteractedWith;
    }

	public override void ResetToDefaultState()
    {
        _isPermaUsed = false;

        if (_hasBeenInteractedWith)
        {
            _hasBeenInteractedWith = false;
            // Raised only when the state actually changes from satisfied.
            HandleEventNotSatisfied();
        }
    }
}
