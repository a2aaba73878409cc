/*
 * Adds a suspicion stimulus of the chosen weight to each actor currently spawned by the listed
 * spawners, and raises the global threat level when a positive amount is set.
 */
using UnityEngine;

public class SuspicionStimuliEvent : DynamicEvent {
    [SerializeField]
    private BaseNPCSpawner[] _spawners;

    [SerializeField]
    int threatLevelRaiseAmount;

    [SerializeField]
    private SuspicionGauge.SuspicionWeight _weight = SuspicionGauge.SuspicionWeight.VERY_HIGH;

    public override void StartEvent() {
        if (_spawners != null) {
            for (int i = 0; i < _spawners.Length; ++i) {
                // Spawners with no live actor are skipped.
                if (_spawners[i] != null && _spawners[i].SpawnedActor != null) {
                    _spawners[i].SpawnedActor.AddSuspicionStimuli(_weight);
                }
            }
        }

        // A zero or negative amount leaves the threat level untouched.
        if (threatLevelRaiseAmount > 0) {
            GlobalThreatLevelManager.Instance.SetThreatLevelRelativeToDefault(threatLevelRaiseAmount, false);
        }
    }
}
