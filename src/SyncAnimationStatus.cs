/// <summary>
/// NOT_ACTIVE: Sync animation is not active 
/// POSITIONING: The NPCs are moving into position 
/// WAITING_FOR_ANIMATION_TO_START: The NPCs are positioned in the scene however their sync animations have not been invoked yet.
/// ACTIVE: The actors are animating by the sync animation director.
/// </summary>
public enum SyncAnimationStatus
{
    /// <summary>
    /// NOT_ACTIVE is 0, so a default-initialized status reads as not active.
    /// </summary>
    NOT_ACTIVE,
    POSITIONING,
    WAITING_FOR_ANIMATION_TO_START,
    ACTIVE,
}
