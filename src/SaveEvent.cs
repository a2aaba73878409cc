/*
 * Marks the optional spawn link as encountered before asking SaveLoadMgr for a full save.
 */
using UnityEngine;

public class SaveEvent : DynamicEvent {
    [SerializeField]
    [Tooltip( "Optional spawn link to specify spawn point." )]
    private PlayerSpawnLink spawnLink;

    public override void StartEvent() {
        if( spawnLink != null ) {
            spawnLink.Encountered();
        }

        GlobalSingletonWrapper<SaveLoadMgr>.Instance.PerformFullSave();
    }
}
