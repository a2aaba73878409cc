/*
 * Forwards start and stop to a wrapped event only while the sibling ProgressionRestrictions
 * component is satisfied, and calls its OnSatisfied first each time.
 */
using UnityEngine;

[RequireComponent(typeof(ProgressionRestrictions))]
public class ProgressionRestrictedEvent : DynamicEvent {
    [SerializeField]
    private DynamicEvent _dynamicEvent;

    private ProgressionRestrictions _progressionRestrictions;

    /// <summary>
    /// Cached once here; RequireComponent makes Unity keep that component on this object.
    /// </summary>
    private void Awake() {
        _progressionRestrictions = GetComponent<ProgressionRestrictions>();
    }

    public override void StartEvent() {
        if (_progressionRestrictions.IsSatisfied()) {
            _progressionRestrictions.OnSatisfied(); // we only want the side-effect if actually satisfied
            if (_dynamicEvent != null) {
                _dynamicEvent.StartEvent();
            }
        }
    }

    /// <summary>
    /// Stop checks the same restrictions, so a stop made while they are unsatisfied is not
    /// forwarded to the wrapped event.
    /// </summary>
    public override void StopEvent() {
        if (_progressionRestrictions.IsSatisfied()) {
            _progressionRestrictions.OnSatisfied(); // we only want the side-effect if actually satisfied
            if (_dynamicEvent != null) {
                _dynamicEvent.StopEvent();
            }
        }
    }
}
