using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An effect shown on an NPC in network mode once the player has the ability it needs.
/// Subclasses build and remove the effect in TurnOnFX and TurnOffFX.
/// </summary>
public abstract class BaseNPCFX : MonoBehaviour
{
    protected AbilityType requiredAbility = AbilityType.None;

    /// <summary>
    /// The effect's materials that take the actor's colour.
    /// </summary>
    protected List<Material> effectMaterialsToChangeColorWithActor = new List<Material>();

    private Actor actor;
    private bool isOn;

    public Actor Actor
    {
        get { return actor; }
        set
        {
            Actor oldActor = actor;
            actor = value;
            if (oldActor != value)
            {
                HandleNewActorSet(value, oldActor);
            }
        }
    }

    protected virtual void Awake()
    {
        Actor = GetComponentInParent<Actor>();
    }

    protected virtual void OnDestroy()
    {
        isOn = false;
        Actor = null;
    }

    /// <summary>
    /// Turns the effect on if the required ability is unlocked and it is not on already.
    /// </summary>
    public void Show()
    {
        if (!isOn && (requiredAbility == AbilityType.None || AbilityManager.IsAbilityUnlocked(requiredAbility)))
        {
            isOn = true;
            TurnOnFX();
        }
    }

    public void Hide()
    {
        if (isOn)
        {
            isOn = false;
            TurnOffFX();
        }
    }

    protected virtual void HandleNewActorSet(Actor newActor, Actor oldActor)
    {
    }

    protected abstract void TurnOnFX();

    protected abstract void TurnOffFX();
}
