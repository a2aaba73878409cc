/// <summary>
/// The inspect ability.
/// </summary>
public class InspectAbility : Ability
{

    /// <summary>
    /// Gets the type of the ability.
    /// </summary>
    /// <value>The type of the ability.</value>
    public override AbilityType AbilityType
    {
        get
        {
            // Constant for every instance; callers can branch on this instead of the runtime
            // class.
            return AbilityType.Inspect;
        }
    }

}
