using UnityEngine;

public class POIEvent : DynamicEvent {
    [SerializeField]
    private EnvironmentDataPoint[] _environmentDataPointObjects;

    public override void StartEvent() {
        processEnvironmentDataPoints(shouldHide: false); // For a machine, if it starts, it is NOT hidden
    }

    public override void StopEvent() {
        processEnvironmentDataPoints(shouldHide: true); // For a machine, if it stops, it IS hidden.
    }

    /// <summary>
    /// Null entries are skipped. StartEvent reveals every data point and StopEvent hides every one.
    /// </summary>
    void processEnvironmentDataPoints(bool shouldHide) {
        if (_environmentDataPointObjects != null) {
            for (int i = 0, length = _environmentDataPointObjects.Length; i < length; ++i) {
                if (_environmentDataPointObjects[i] != null) {
                    _environmentDataPointObjects[i].StayHidden = shouldHide;
                }
            }
        }
    }
}
