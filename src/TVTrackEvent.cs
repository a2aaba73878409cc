/*
 * Reports eventID to the current episode's stat tracker as a viewed TV, and does nothing when no
 * tracker or episode is present.
 */
using UnityEngine;

public class TVTrackEvent : DynamicEvent {
    [Tooltip("Will be set when the player first interacts with this TV.")]
    [SerializeField]
    private string eventID;

    public override void StartEvent() {
        if( ProgressionMgr.StatTracker != null && ProgressionMgr.StatTracker.CurrentEpisode != null ) {
            ProgressionMgr.StatTracker.CurrentEpisode.OnTVViewed( eventID );
        }
    }
}
