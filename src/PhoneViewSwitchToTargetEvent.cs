/*
 * Points PhoneViewMode at _frameTarget on start, creating the mode first if needed. Stopping
 * clears the target only while it is still this one, so any newer target stays in place.
 */
using UnityEngine;

public class PhoneViewSwitchToTargetEvent : DynamicEvent {
    [SerializeField]
    private Transform _frameTarget;

    public override void StartEvent() {
        PhoneViewMode.EnsureInstance();

        if( PhoneViewMode.Instance != null ) {
            PhoneViewMode.Instance.lookAtTarget = _frameTarget;
        }
    }

    public override void StopEvent() {
        if (PhoneViewMode.Instance != null && PhoneViewMode.Instance.lookAtTarget == _frameTarget) {
            PhoneViewMode.Instance.lookAtTarget = null;
        }
    }
}
