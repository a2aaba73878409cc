/*
 * Saves a ConsumableItem as a two-element array of base item ID and quantity; Load reads them back
 * in that order and returns null if ItemDatabase has no base item for the ID.
 */
using UnityEngine;

[Serialization.Serializer(typeof(ConsumableItem))]
public class SerializeConsumableItem : SerializerExtensionBase<ConsumableItem>
{
    public override System.Collections.Generic.IEnumerable<object> Save(ConsumableItem target)
    {
        return new object[]
        {
            target.BaseItem.ID,
            target.Quantity
        };
    }

    public override object Load(object[] data, object instance)
    {
        var state = instance as ConsumableItem;
        int read = 0;
        var baseItem = ItemDatabase.Instance.GetBaseItem((string)data[read++]);
        if (baseItem == null)
        {
            return null;
        }
        int quantity = (int)data[read++];
        // Consumable construction data comes from the database by ID rather than from the save.
        ConsumableItem.ConstructData constructData = ItemDatabase.Instance.GetConsumableData(baseItem.ID);
        state = new ConsumableItem(null, baseItem, constructData, quantity);
        return state;
    }
}
