using UnityEngine;

/// <summary>
/// A trigger volume that offers the player a gamepad interaction with its target while inside.
/// Interacting taps the target for the player, as a click on it would.
/// </summary>
public class GamepadInteractiveTrigger : MonoBehaviour
{
    [SerializeField] private UIStatus.Action interactionType = UIStatus.Action.NONE;
    [SerializeField] private GameObject target = null;
    [SerializeField] private Transform referencePoint = null;

    public UIStatus.Action InteractionType
    {
        get { return interactionType; }
    }

    /// <summary>
    /// The point the player's range and facing are measured to.
    /// </summary>
    public Vector3 ReferencePosition
    {
        get { return referencePoint != null ? referencePoint.position : transform.position; }
    }

    protected GameObject Target
    {
        get { return target != null ? target : gameObject; }
    }

    void OnTriggerEnter(Collider other)
    {
        Actor actor = Actor.GetActorFromCollider(other);
        if (actor != null && actor.IsPlayer())
        {
            actor.AddGamepadInteractTarget(this);
        }
    }

    void OnTriggerExit(Collider other)
    {
        Actor actor = Actor.GetActorFromCollider(other);
        if (actor != null && actor.IsPlayer())
        {
            actor.RemoveGamepadInteractTarget(this);
        }
    }

    public bool CanInteract(Actor actor)
    {
        return enabled && gameObject.activeInHierarchy && Target.activeInHierarchy;
    }

    public void Interact(Actor actor)
    {
        actor.GamepadInteract(Target, ReferencePosition);
    }

    public void ForceRemove(Actor actor)
    {
        actor.RemoveGamepadInteractTarget(this);
    }

    public virtual bool HasActiveSecondary(Actor actor)
    {
        return false;
    }
}
