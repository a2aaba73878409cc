/// <summary>
/// Something that can be locked and that an actor can unlock.
/// </summary>
public interface ILockable
{
    bool CanBeLocked();

    void Unlock(Actor unlockingActor = null);
}
