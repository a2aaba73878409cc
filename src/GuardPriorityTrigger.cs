/*
 * When the player enters this trigger and any attached ProgressionRestrictions are satisfied,
 * hands its guard spawner list to CharacterSpawner.SetPrioritizedGuards. A static field remembers
 * the last trigger applied, so re-entering that same trigger does nothing until another one takes
 * over.
 */
using System.Collections.Generic;
using UnityEngine;

public class GuardPriorityTrigger : MonoBehaviour
{

    static GuardPriorityTrigger _mostRecentTrigger = null;

    [SerializeField]
    List<CharacterSpawner> prioritizedGuards;

    void OnDestroy()
    {
        if (_mostRecentTrigger == this)
            _mostRecentTrigger = null;
    }

    void OnTriggerEnter(Collider other)
    {
        if (_mostRecentTrigger != this)
        {
            Actor player = Actor.GetActorFromCollider(other, true);
            if (player != null && player.IsPlayer())
            {
                ProgressionRestrictions restrictions = GetComponent<ProgressionRestrictions>();
                if (restrictions == null || restrictions.IsSatisfied())
                {
                    CharacterSpawner.SetPrioritizedGuards(prioritizedGuards);
                    _mostRecentTrigger = this;
                }
            }
        }
    }

}
