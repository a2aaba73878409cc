/*
 * Opens a PincodePanel with three outcome callbacks, each being the StartEvent of the matching
 * linked event, or null when none is linked.
 */
using UnityEngine;

public class PincodePanelEvent : DynamicEvent {
    [SerializeField]
    private PincodePanel panel;

    [SerializeField]
    private DynamicEvent successEvent;

    [SerializeField]
    private DynamicEvent failureEvent;

    [SerializeField]
    private DynamicEvent timeoutEvent;

    public override void StartEvent() {
        panel.Activate(GetAction(successEvent), GetAction(failureEvent), GetAction(timeoutEvent));
    }

    /// <summary>
    /// An unset event becomes a null action instead of a delegate bound to a missing object.
    /// </summary>
    static private System.Action GetAction(DynamicEvent dEvent) {
        return (dEvent != null) ? dEvent.StartEvent : (System.Action)null;
    }
}
