/// <summary>
/// Acts as its base respawn trigger and, when that respawn point is a ConfinementCell, records it
/// as the static current cell.
/// </summary>
public class ConfinementTrigger : PlayerRespawnPointTrigger {
    public static ConfinementCell CurrentConfinementCell { get; set; }

    protected override void OnRepubliqueTriggerEnter( UnityEngine.Collider other ) {
        base.OnRepubliqueTriggerEnter(other);
        ConfinementCell confinementCell = _respawnPoint as ConfinementCell;
        if (confinementCell != null) {
            CurrentConfinementCell = confinementCell;
        }
    }
}
