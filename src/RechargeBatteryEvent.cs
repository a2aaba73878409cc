/// <summary>
/// Starting fills NetworkMode's battery to full; stopping sets it to zero.
/// </summary>
public class RechargeBatteryEvent : DynamicEvent {
    public override void StartEvent() {
        NetworkMode.Instance.RechargeBatteryToFull();
    }

    public override void StopEvent() {
        NetworkMode.Instance.SetBattery(0);
    }
}
