/*
 * Start and stop both run the same Toggle, which calls each set function and then inverts it, so
 * successive calls alternate.
 */
using UnityEngine;

public class ToggleEvent : DynamicEvent {
    [SerializeField]
    private DynamicEventFunctionSpecifier[] events;

    public override void StartEvent() {
        Toggle();
    }

    public override void StopEvent() {
        Toggle();
    }

    private void Toggle() {
        if (events != null) {
            for (int i = 0; i < events.Length; ++i) {
                // Entries without a set event are skipped and are not inverted.
                if (events[i].HasSetDynamicEvent()) {
                    events[i].CallSpecifiedFunction();
                    events[i].InvertFunctionToCall();
                }
            }
        }
    }
}
