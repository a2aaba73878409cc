/*
 * Plays a named FMV through UINetworkBar and, when it ends, starts one list of events and stops
 * another.
 */
using UnityEngine;

public class PlayFMVEvent : DynamicEvent {
    [SerializeField]
    private string _fmv;

    [SerializeField]
    private DynamicEvent[] _eventsToFireAtEnd;

    [SerializeField]
    private DynamicEvent[] _eventsToUnfireAtEnd;

    public override void StartEvent() {
		System.Action callback;
        // With no end events, no callback is passed, so the bar gets null rather than a handler
        // that would do nothing.
        if (HasAnyEndEvents()) {
            callback = FireEvents;
        }
        else {
            callback = null;
        }

        UINetworkBar.Instance.PlayFmv(_fmv, callback);
	}

    private bool HasAnyEndEvents() {
        return (_eventsToFireAtEnd != null && _eventsToFireAtEnd.Length > 0) ||
               (_eventsToUnfireAtEnd != null && _eventsToUnfireAtEnd.Length > 0);
    }

    /// <summary>
    /// Started events run before stopped ones.
    /// </summary>
    private void FireEvents() {
        StartEvents(_eventsToFireAtEnd);
        StopEvents(_eventsToUnfireAtEnd);
    }

	public override void StopEvent() {
        UINetworkBar.Instance.StopFmv();
	}
}
