using System.Collections.Generic;
using Serialization;

/// <summary>
/// Serializer for the weapon item class.
/// </summary>
[Serializer(typeof(WeaponItem))]
public class SerializeWeaponItem : SerializerExtensionBase<WeaponItem>
{

    /// <summary>
    /// Saves a weapon item.
    /// </summary>
    /// <param name="target">The weapon item to save.</param>
    public override IEnumerable<object> Save(WeaponItem target)
    {
        // Order matters: Load reads the item id from index 0 and the quantity from index 1, so
        // both sides must keep this layout.
        return new object[] { target.BaseItem.ID, target.Quantity };
    }

    /// <summary>
    /// Loads a weapon item.
    /// </summary>
    /// <param name="data">The data to load from.</param>
    /// <param name="instance">An instance of the weapon item.</param>
    public override object Load(object[] data, object instance)
    {
        WeaponItem weaponItem;

        // An id missing from the catalogue gives a null item rather than an exception.
        BaseItem baseItem = ItemDatabase.Instance.GetBaseItem((string)data[0]);
        if (baseItem != null)
        {
            int amount = (int)data[1];
            WeaponItem.ConstructData weaponData = ItemDatabase.Instance.GetWeaponData(baseItem.ID);
            // Weapon data is looked up by the catalogue item's id, not the saved string.
            weaponItem = new WeaponItem(null, baseItem, weaponData, amount);
        }
        else
        {
            weaponItem = null;
        }

        return weaponItem;
    }

}
