/*
 * While enabled, subscribes OnRepubliqueTriggerEnter to the sibling RepubliqueTrigger's enter
 * event, so a subclass override reacts to enters only while this component is enabled.
 */
using UnityEngine;

/// <summary>
/// Hands its RepubliqueTrigger's enter events, with its respawn point, to the subclass.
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

    /// <summary>
    /// Each OnEnable subscribes again, so removing the handler here keeps it from being added
    /// twice.
    /// </summary>
    private void OnDisable() {
        if (_trigger != null) {
            _trigger.OnTriggerEnterEvent -= OnRepubliqueTriggerEnter;
        }
    }

    protected virtual void OnRepubliqueTriggerEnter(Collider other) {
    }
}
