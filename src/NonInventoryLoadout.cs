using System.Collections.Generic;

/// <summary>
/// What a guard carries outside its inventory: weapons loaded by asset name, and the combat
/// effects it shrugs off. Filled from its spawner's NonInventoryLoadoutMgr and Resistances on
/// each spawn.
/// </summary>
public class NonInventoryLoadout
{
    private readonly List<string> weaponAssetNames = new List<string>();
    private readonly List<CombatEffect.EffectType> resistances = new List<CombatEffect.EffectType>();

    public List<string> WeaponAssetNames
    {
        get { return weaponAssetNames; }
    }

    public void AddResistance(CombatEffect.EffectType effect)
    {
        if (!resistances.Contains(effect))
        {
            resistances.Add(effect);
        }
    }

    public bool IsResistantToCombatEffectType(CombatEffect.EffectType effect)
    {
        return resistances.Contains(effect);
    }

    public void Clear()
    {
        weaponAssetNames.Clear();
        resistances.Clear();
    }
}
