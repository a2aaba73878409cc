/*
 * Mutes wild voice-over while the player stands in this trigger volume. Each instance wraps the
 * static, shared counters in its own SafeRequesters in Awake. Entering, when the progression
 * restrictions are absent or satisfied, sends a mute request for each enabled kind. Exiting or
 * destroying the component sends the matching release. Because the counters are static, every
 * MuteTrigger and any other reader of the public properties share one set of counts.
 */
using UnityEngine;

public class MuteTrigger : MonoBehaviour
{
    #region Variables

    /// <summary>
    /// The actor that caused the mute; exit only unmutes for this same actor, and null means no
    /// mute is held.
    /// </summary>
    private Actor playerActorInside = null;
    private SafeRequester requestMuteHope = null;
    private SafeRequester requestMuteGuard = null;
    
    [SerializeField] private ProgressionRestrictions progressionRestrictions = null;
    [SerializeField] private bool muteHopeWild = false;
    [SerializeField] private bool muteGuardWild = true;

    private static RequestCounter muteHopeWildVO = new RequestCounter();
    private static RequestCounter muteGuardWildVO = new RequestCounter();
    private static RequestCounter muteUnimportantWildVO = new RequestCounter();

    public static RequestCounter MuteHopeWildVO { get { return muteHopeWildVO; } }
    public static RequestCounter MuteGuardWildVO { get { return muteGuardWildVO; } }
    public static RequestCounter MuteUnimportantWildVO { get { return muteUnimportantWildVO; } }

    #endregion

    #region Unity Methods

    private void Awake()
    {
        // Falls back to a restriction on the same GameObject; if there is none, any player entry
        // mutes.
        if (progressionRestrictions == null)
        {
            progressionRestrictions = GetComponent<ProgressionRestrictions>();
        }

        // Created here because Mute uses them without a null check, so they must exist before any
        // trigger callback or OnDestroy.
        requestMuteHope = new SafeRequester(muteHopeWildVO);
        requestMuteGuard = new SafeRequester(muteGuardWildVO);
    }

    private void OnDestroy()
    {
        this.playerActorInside = null;
        // Releases the mute so a trigger destroyed while the player is inside does not leave the
        // counters held.
        Mute(false);
    }

    private void OnTriggerEnter(Collider other)
    {
        Actor actorFromCollider = Actor.GetActorFromCollider(other, true);
        if (actorFromCollider != null)
        {
            if (actorFromCollider.IsPlayer())
            {
                if (progressionRestrictions == null || progressionRestrictions.IsSatisfied())
                {
                    this.playerActorInside = actorFromCollider;
                    Mute(true);
                }
            }
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (this.playerActorInside != null)
        {
            Actor actorFromCollider = Actor.GetActorFromCollider(other, true);
            // Compares by reference, so only the collider of the actor that muted can end the
            // mute.
            if (actorFromCollider == playerActorInside)
            {
                Mute(false);
                this.playerActorInside = null;
            }
        }
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Sends the same bool to each enabled requester, so muting and unmuting always touch the same
    /// counters.
    /// </summary>
    private void Mute(bool isMuting)
    {
        if (muteGuardWild)
        {
            requestMuteGuard.Request(isMuting);
        }

        if (muteHopeWild)
        {
            requestMuteHope.Request(isMuting);
        }
    }

    #endregion
}
