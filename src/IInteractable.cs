/// <summary>
/// Something a character can use that reacts with Interact.
/// </summary>
public interface IInteractable
{
    bool CanInteract();

    void Interact();
}
