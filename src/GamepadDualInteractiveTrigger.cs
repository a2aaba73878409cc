using UnityEngine;

/// <summary>
/// A gamepad interaction with a second one on another button, offered while its target is active.
/// </summary>
public class GamepadDualInteractiveTrigger : GamepadInteractiveTrigger
{
    [SerializeField] private UIStatus.Action secondaryInteractionType = UIStatus.Action.NONE;
    [SerializeField] private GameObject secondaryTarget = null;

    public UIStatus.Action SecondaryInteractionType
    {
        get { return secondaryInteractionType; }
    }

    public override bool HasActiveSecondary(Actor actor)
    {
        return CanInteract(actor) && secondaryTarget != null && secondaryTarget.activeInHierarchy;
    }

    public void InteractSecondary(Actor actor)
    {
        actor.GamepadInteract(secondaryTarget, secondaryTarget.transform.position);
    }
}
