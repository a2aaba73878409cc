using UnityEngine;

/// <summary>
/// Makes its respawn point the current one when its RepubliqueTrigger fires.
/// </summary>
[RequireComponent(typeof(RepubliqueTrigger))]
public class PlayerRespawnPointTrigger : MonoBehaviour {
    [SerializeField]
    protected PlayerRespawnPoint _respawnPoint = null;

    private RepubliqueTrigger _trigger;

    private void OnEnable() {
        _trigger = GetComponent<RepubliqueTrigger>();
        if (_trigger != null) {
            _trigger.OnTriggerEnterEvent += OnRepubliqueTriggerEnter;
        }
    }

    private void OnDisable() {
        if (_trigger != null) {
            _trigger.OnTriggerEnterEvent -= OnRepubliqueTriggerEnter;
        }
    }

    protected virtual void OnRepubliqueTriggerEnter(Collider other) {
        if (_respawnPoint != null) {
            PlayerRespawnPoint.Current = _respawnPoint;
        }
    }
}
