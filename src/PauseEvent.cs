/// <summary>
/// Holds at most one external pause request on NetworkMode. The flag keeps repeated starts from
/// stacking requests, and OnDestroy stops the event so that a destroyed event releases its pause.
/// </summary>
public class PauseEvent : DynamicEvent {
    private bool hasAlteredPlaySpeed;

    private void OnDestroy() {
        StopEvent();
    }

    public override void StartEvent() {
        if (hasAlteredPlaySpeed == false && NetworkMode.Instance != null) {
            NetworkMode.Instance.RequestExternalPause();
            hasAlteredPlaySpeed = true;
        }
    }

    public override void StopEvent() {
        if (hasAlteredPlaySpeed == true) {
            if (NetworkMode.Instance != null) {
                NetworkMode.Instance.UnrequestExternalPause();
            }

            hasAlteredPlaySpeed = false;
        }
    }
}
