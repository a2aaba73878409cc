using UnityEngine;

/// <summary>
/// Spawner-side list of combat effects a guard resists, added on top of its loadout.
/// </summary>
public class Resistances : MonoBehaviour
{
    [SerializeField] private CombatEffect.EffectType[] resistances = new CombatEffect.EffectType[0];

    public void CopyDataTo(NonInventoryLoadout loadout)
    {
        for (int i = 0; i < resistances.Length; ++i)
        {
            loadout.AddResistance(resistances[i]);
        }
    }
}
