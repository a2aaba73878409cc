using System;

/// <summary>
/// Skips the player's respawn sequence once a capture has settled where the player ends up, and
/// tells the listeners to tidy up what the skipped time would have ended.
/// </summary>
public static class PlayerRespawnSequencer
{
    public static event Action OnRespawnSkip;

    /// <summary>
    /// Skips only while the player is held by a captor.
    /// </summary>
    public static bool TryPerformSkip()
    {
        Actor player = Actor.GetPlayer();
        if (player == null || !player.IsCaptured())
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
