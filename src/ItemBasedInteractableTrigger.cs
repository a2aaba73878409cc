/*
 * Forwards the player's entering and leaving this collider to the linked ItemBasedInteractable,
 * which tracks which of its triggers hold the player. Colliders with no Actor, or with a
 * non-player Actor, are ignored.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class ItemBasedInteractableTrigger : MonoBehaviour
{	
    [FormerlySerializedAs("boomBox")] [SerializeField] private ItemBasedInteractable itemBasedInteractable;

    void OnTriggerEnter(Collider other)
    {
        if (itemBasedInteractable != null)
        {
            Actor _actor = Actor.GetActorFromCollider(other);
            if (_actor != null && _actor.IsPlayer())
            {
                itemBasedInteractable.HopeEnteredTrigger(this);
            }
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (itemBasedInteractable != null)
        {
            Actor _actor = Actor.GetActorFromCollider(other);
            // Exit uses the same player test as enter, so additions and removals stay paired.
            if (_actor != null && _actor.IsPlayer())
            {
                itemBasedInteractable.HopeExitedTrigger(this);
            }
        }
    }
}
