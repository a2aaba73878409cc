/*
 * Counts the distinct colliders inside this object's trigger and pushes the count to an Animator
 * integer parameter whenever it changes, so animator states can react to occupancy.
 */
using System.Collections.Generic;

using UnityEngine;

// will ignore when it itself gets destroyed
public class AnimatorCollidersInsideCounter : MonoBehaviour {
    [SerializeField]
    private Animator animator;
    [SerializeField]
    private AnimatorIdentifierPair countParameter;

    private List<Collider> colliders;

    private void OnTriggerEnter( Collider other ) {
        if (colliders == null) {
            colliders = new List<Collider>();
        }
        // Repeat enters of a collider already in the list change nothing, so the count stays one
        // per collider.
        if (!colliders.Contains(other)) {
            colliders.Add(other);
            if (animator != null) {
                animator.SetInteger(countParameter.Hash, colliders.Count);
            }
        }
    }

    private void OnTriggerExit( Collider other ) {
        if (colliders.Remove(other)) {
            if (animator != null) {
                animator.SetInteger(countParameter.Hash, colliders.Count);
            }
        }
    }
}
