/*
 * Saves a CollectibleItem as its base item ID and quantity, and on load rebuilds it through
 * ItemDatabase, returning null when the ID matches no base item.
 */
using UnityEngine;

[Serialization.Serializer(typeof(CollectibleItem))]
public class SerializeCollectibleItem : SerializerExtensionBase<CollectibleItem>
{
    public override System.Collections.Generic.IEnumerable<object> Save(CollectibleItem target)
    {
        return new object[]
        {
            target.BaseItem.ID,
            target.Quantity
        };
    }

    public override object Load(object[] data, object instance)
    {
        var state = instance as CollectibleItem;
        int read = 0;
        var baseItem = ItemDatabase.Instance.GetBaseItem((string)data[read++]);
        if (baseItem == null)
        {
            return null;
        }
        int quantity = (int)data[read++];
        // Construction data is not saved, so it is fetched again by ID, and the rebuilt item
        // starts with a null owner.
        CollectibleItem.ConstructData constructData = ItemDatabase.Instance.GetCollectibleData(baseItem.ID);
        state = new CollectibleItem(null, baseItem, constructData, quantity);
        return state;
    }
}
