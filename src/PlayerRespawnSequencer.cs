using System;

/// <summary>
/// Skips the rest of a captured player's escort once the escort starts at the confinement cell:
/// the player is put at the cell's respawn spot at once, and the listeners tidy up what the
/// skipped time would have ended.
/// </summary>
public static class PlayerRespawnSequencer
{
    public static event Action OnRespawnSkip;

    /// <summary>
    /// Skips only while the player is held by a captor and the captor or the player stands at a
    /// confinement cell.
    /// </summary>
    public static bool TryPerformSkip()
    {
        Actor player = Actor.GetPlayer();
        if (player == null || !player.IsCaptured())
        {
            return false;
        }

        ConfinementCell cell = ConfinementCell.LocateCurrentConfinementCell(player.Captor.transform.position)
            ?? ConfinementCell.LocateCurrentConfinementCell(player.transform.position);
        if (cell == null || !cell.RespawnPlayer())
        {
            return false;
        }

        if (OnRespawnSkip != null)
        {
            OnRespawnSkip();
        }
        return true;
    }
}
