/// <summary>
/// A counter-attack an actor makes from its hiding spot on the one who found it; the next attack
/// uses this weapon once.
/// </summary>
public class AttackFromHidingData
{
    public bool active;
    public Actor targetActor;
    public Weapon weapon;

    public void Clear()
    {
        active = false;
        targetActor = null;
        weapon = null;
    }
}
