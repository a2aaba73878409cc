/// <summary>
/// Starting clears PhoneViewMode's LockOutOverride and stopping sets it again; both do nothing when
/// no PhoneViewMode instance exists.
/// </summary>
public class PhoneViewModeExitEvent : DynamicEvent {
    public override void StartEvent() {
        if( PhoneViewMode.Instance != null ) {
            PhoneViewMode.Instance.LockOutOverride = false;
        }
    }

    public override void StopEvent() {
        if( PhoneViewMode.Instance != null ) {
            PhoneViewMode.Instance.LockOutOverride = true;
        }
    }
}
