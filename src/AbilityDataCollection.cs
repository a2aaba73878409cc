using System.Collections.Generic;
using System.Linq;

///
/// This class is the root object to the Ability Data Collection taken from the spreadsheet
///
/// Created 9/8/16
///
public class AbilityDataCollection : ICSVTranslatable
{
    /// <summary>
    /// One unlocalized Ability per AbilityType other than None, filled once at construction.
    /// </summary>
    public List<Ability> abilities { get; private set; }

    public AbilityDataCollection()
    {
        // Find all abilities corresponding to the enums
        abilities = new List<Ability>(Ability.LoadAllAbilitiesNotLocalized());
    }

    public string Name
    {
        get
        {
            return "Abilities";
        }
    }

#region ICSVTranslatable overrides

    /// <summary>
    /// Explicit interface implementation that returns the runtime type, the same as object.GetType.
    /// </summary>
    System.Type ICSVTranslatable.GetType()
    {
        return base.GetType();
    }

#endregion
}
