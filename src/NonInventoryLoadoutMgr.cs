using UnityEngine;

/// <summary>
/// Spawner-side list of the weapons a guard carries outside its inventory, by asset name. It
/// replaces the guard's previous loadout.
/// </summary>
public class NonInventoryLoadoutMgr : MonoBehaviour
{
    [SerializeField] private string[] weaponAssetNames = new string[0];

    public void CopyDataTo(NonInventoryLoadout loadout)
    {
        loadout.Clear();
        loadout.WeaponAssetNames.AddRange(weaponAssetNames);
    }
}
