/// <summary>
/// Blocks the player's running from StartEvent until StopEvent, and does nothing when no player is
/// found.
/// </summary>
public class WalkEvent : DynamicEvent {
    public override void StartEvent() {
        BlockRun(true);
    }

    public override void StopEvent() {
        BlockRun(false);
    }

    private void BlockRun(bool blockIt) {
        Actor player = Actor.GetPlayer();
        if (player != null) {
            player.BlockRun = blockIt;
        }
    }
}
