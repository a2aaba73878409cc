/// <summary>
/// Runs the shared lifecycle for a censor effect. EnableCensorship calls the subclass begin hook,
/// recalculates visibility, applies the result once, and then subscribes to visibility-state and
/// network control-state events; DisableCensorship calls the end hook and unsubscribes. Each event
/// decides whether the object counts as visible and calls either the visible or the hidden hook.
/// The object counts as visible only when its state, ignoring the hack, is VISIBLE and the network
/// control state is a 3D world camera state. RemoveRefs is terminal: after it, enabling and
/// disabling do nothing.
/// </summary>
public abstract class CensorBase {
    private VisibleState visibleState;

    /// <summary>
    /// Keeps the event subscriptions from being added twice or removed when they were never added.
    /// </summary>
    private bool isCensoring;

    // Once we remove the refs, there's no reason to re-enable the censor behaviour (full cleanup)
    private bool hasRemovedRefs;

    /**************************************************************
     * Subclass API
     **************************************************************/
    protected abstract void BeginCensorship();
    protected abstract void EndCensorship();
    protected abstract void RespondToCensoredObjectVisible();
    protected abstract void RespondToCensoredObjectHidden();
    protected abstract void HandleRemoveRefs();
    
    /**************************************************************
     * Implementation
     **************************************************************/

    public CensorBase(VisibleState visibleState)
    {
        this.visibleState = visibleState;
        this.isCensoring = false;
        this.hasRemovedRefs = false;
    }

    public void EnableCensorship()
    {
        if (!hasRemovedRefs && !isCensoring)
        {
            BeginCensorship();

            // In case things changed
            visibleState.CalculateVisibility();
            // Because this runs right after the begin hook, a subclass always gets a visible or
            // hidden call immediately after beginning.
            RespondToVisibilityStateChange(visibleState.StateIgnoringHack);

            visibleState.OnStateIgnoringHackChanged += RespondToVisibilityStateChange;           
            NetworkMode.OnChangeControlState += RespondToNetworkStateChange;
            isCensoring = true;
        }
    }

    public void DisableCensorship()
    {
        if (!hasRemovedRefs && isCensoring)
        {
            EndCensorship();
            
            visibleState.OnStateIgnoringHackChanged -= RespondToVisibilityStateChange;
            NetworkMode.OnChangeControlState -= RespondToNetworkStateChange;
            isCensoring = false;
        }
    }

    public void RemoveRefs()
    {
        if (!hasRemovedRefs)
        {
            // This must run before hasRemovedRefs is set, because otherwise DisableCensorship
            // returns early and the handlers stay subscribed. It also runs before visibleState is
            // cleared, since unsubscribing needs that reference.
            DisableCensorship();
            HandleRemoveRefs();
            visibleState = null;
            hasRemovedRefs = true;
        }
    }
    
    private void RespondToVisibilityStateChange(VisibleState.State newState)
    {
        RefreshVisibility();
    }

    private void RespondToNetworkStateChange(NetworkMode.UserControlState state)
    {
        RefreshVisibility();
    }

    private void RefreshVisibility()
    {
        if (IsVisibleForCurrentNetworkState() && IsVisibleForCurrentVisibleState())
        {
            RespondToCensoredObjectVisible();
        }
        else
        {
            RespondToCensoredObjectHidden();
        }
    }

    private bool IsVisibleForCurrentVisibleState()
    {
        return IsVisibleForVisibleState(visibleState.StateIgnoringHack);
    }

    private bool IsVisibleForVisibleState(VisibleState.State state)
    {
        return state == VisibleState.State.VISIBLE;
    }

    private bool IsVisibleForCurrentNetworkState()
    {
        var isVisible = IsVisibleForNetworkState(NetworkMode.GetUserControlState());
        return isVisible;
    }

    private bool IsVisibleForNetworkState(NetworkMode.UserControlState state)
    {
        bool isVisible = NetworkMode.Is3DWorldCameraState(state);
        return isVisible;
    }
}
