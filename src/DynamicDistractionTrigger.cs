/*
 * Activates the owning DynamicDistraction when an actor in this trigger moves fast enough, and
 * sends a warning when one enters too slowly. The owner is taken from this object or its parent if
 * not assigned.
 */
using UnityEngine;

public class DynamicDistractionTrigger : MonoBehaviour {
    [SerializeField]
    private DynamicDistraction owner;
    [Tooltip("Good values: 0 for entering at all, 1 for some movement/walking, 3 for running")]
    [SerializeField]
    private float speedThreshold = 0;   // min speed to trigger (0 to trigger with close to zero movement)

    private void Start() {
        if (owner == null) {
            owner = GetComponent<DynamicDistraction>();
            if (owner == null && transform.parent != null) {
                owner = transform.parent.GetComponent<DynamicDistraction>();
            }
        }
    }

    private void OnTriggerEnter( Collider other ) {
        TryTriggerBy( other, false );
    }

    private void OnTriggerStay( Collider other ) {
        TryTriggerBy( other, true );
    }

    private void TryTriggerBy( Collider other, bool stay ) {
        //get who touched me
        if (this.enabled) {
            if (owner != null && !owner.IsActivated()) {
                Actor actor = Actor.GetActorFromCollider( other, true );
                if (actor != null) {
                    Character.VelocityCalculator velCalc = actor.ColliderData.VelocityCalculator;
                    // Squared speeds are compared. Threshold 1 makes an actor at 0.8 (0.64) only
                    // warn on entry, and threshold 0 activates on any contact.
                    if (velCalc.SmoothVelocity.sqrMagnitude >= (speedThreshold * speedThreshold)) {
                        owner.Activate( actor );
                    } else if (!stay) {
                        owner.Warn();
                    }
                }
            }
        }
    }
}
