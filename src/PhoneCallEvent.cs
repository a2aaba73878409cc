/*
 * Asks the linked PhoneCall to activate when started; stopping does nothing, so a started call is
 * not withdrawn.
 */
using UnityEngine;

public class PhoneCallEvent : DynamicEvent {
    [SerializeField]
    private PhoneCall _phoneCall;

    public override void StartEvent() {
        if (_phoneCall != null) {
            _phoneCall.RequestActivate();
        }
    }

    public override void StopEvent() {
    }
}
