/*
 * Keeps a list of Actors inside this object's collider, but the collider is only enabled while a
 * reference count is above zero. AddRef and Release raise and lower that count, often through the
 * static AddRefToTriggers over a list of triggers. Turning the trigger off, including when the
 * component is disabled, empties the list. Actors are added on trigger enter according to the
 * playerOnly and guardsOnly flags, removed on exit, and pruned when the Blackboard reports a
 * despawn. ContainsActor also requires any ProgressionRestrictions to be satisfied.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class CharacterDetectionTrigger : MonoBehaviour {

    private IList<Actor> charactersInTrigger;

    public IList<Actor> CharactersInTrigger { get { return charactersInTrigger; } }

    [SerializeField]
    private ProgressionRestrictions restrictions;

    private Collider trigger = null;

    /// <summary>
    /// Number of outstanding AddRef calls; the collider is turned on as the count reaches 1 and off
    /// as it falls back to 0.
    /// </summary>
    private int refCount;

    [SerializeField]
    private bool playerOnly;

    [SerializeField]
    private bool guardsOnly = true;

    private void Awake() {
        charactersInTrigger = new List<Actor>();

        trigger = GetComponent<Collider>();

        // With refCount still zero at this point, this normally leaves the collider disabled until
        // the first AddRef.
        SyncState();
    }

    private void Start() {
        // Despawn pruning is registered only when non-player actors can be tracked; OnDestroy
        // checks the same flag so registration and removal stay paired.
        if (!playerOnly) {
            Blackboard.RegisterForDespawnDelegate(OnGameObjectDespawned);
        }
    }

    private void OnDestroy() {
        if (!playerOnly) {
            Blackboard.RemoveFromDespawnDelegate(OnGameObjectDespawned);
        }
    }

    public void AddRef() {
        // Only the change from 0 to 1 enables the collider; for example, three AddRefs followed by
        // two Releases leave the count at 1 with the collider still on.
        if (++refCount == 1) {
            EnableTrigger(true);
        }
    }

    public void AddRef(bool add) {
        if (add) {
            AddRef();
        } else {
            Release();
        }
    }

    public void Release() {
        if (--refCount == 0) {
            EnableTrigger(false);
        }
    }

    private void SyncState() {
        EnableTrigger(refCount > 0);
    }

    private void EnableTrigger(bool enable) {
        if (trigger != null) {
            trigger.enabled = enable;
        }

        // The list is emptied whenever the trigger turns off, so its contents only cover time when
        // the collider was enabled.
        if (!enable && charactersInTrigger != null) {
            charactersInTrigger.Clear();
        }
    }

    private void OnEnable() {
        // Re-enabling the component brings the collider back in line with the current count.
        SyncState();
    }

    private void OnDisable() {
        EnableTrigger(false);
    }

    private void OnGameObjectDespawned(GameObject despawned) {
        if (isActiveAndEnabled && charactersInTrigger != null) {
            // Walks backwards so RemoveAt does not skip the next entry; destroyed actors that now
            // compare equal to null are dropped as well.
            for (int iChar = charactersInTrigger.Count - 1; iChar >= 0; --iChar) {
                if (charactersInTrigger[iChar] == null || charactersInTrigger[iChar].gameObject == despawned) {
                    charactersInTrigger.RemoveAt(iChar);
                }
            }
        }
    }

    private void OnTriggerEnter(Collider other) {
        Actor character = Actor.GetActorFromCollider(other, true);
        if (character != null) {
            // A player is recorded unless guardsOnly is set, and any other actor unless playerOnly
            // is set; with the defaults, only non-players are recorded.
            if ((character.IsPlayer() ? !guardsOnly : !playerOnly) &&
                    !charactersInTrigger.Contains(character)) {
                charactersInTrigger.Add(character);
            }
        }
    }

    private void OnTriggerExit(Collider other) {
        Actor character = Actor.GetActorFromCollider(other, true);
        if (character != null) {
            // Exit removes the actor regardless of the filters; removing an actor that is not in
            // the list does nothing.
            charactersInTrigger.Remove(character);
        }
    }

    public bool ContainsActor(Actor targetActor) {
        // An actor standing inside still counts as absent while the restrictions are unsatisfied.
        return charactersInTrigger.Contains(targetActor) && !IsRestricted();
    }

    private bool IsRestricted() {
        return restrictions != null && !restrictions.IsSatisfied();
    }

    public static bool ContainsActor(List<CharacterDetectionTrigger> triggers, Actor targetActor) {
        bool contains = false;

        // A null list or null actor gives false; otherwise the loop stops at the first trigger
        // that contains the actor.
        if (triggers != null && targetActor != null) {
            for (int i = 0; i < triggers.Count; i++) {
                CharacterDetectionTrigger trigger = triggers[i];
                if (trigger != null && trigger.ContainsActor(targetActor)) {
                    contains = true;
                    break;
                }
            }
        }

        return contains;
    }

    /// <summary>
    /// Walks backwards so destroyed (null) triggers can be removed from the caller's list in place
    /// while the others get AddRef or Release.
    /// </summary>
    public static void AddRefToTriggers(ref List<CharacterDetectionTrigger> triggers, bool addRef) {
        if (triggers != null) {
            for (int i = triggers.Count - 1; i >= 0; --i) {
                CharacterDetectionTrigger trigger = triggers[i];
                if (trigger != null) {
                    trigger.AddRef(addRef);
                } else {
                    triggers.RemoveAt(i);
                }
            }
        }
    }
}
