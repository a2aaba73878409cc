/*
 * Defines an item instance that implements IEquippableItem, with a nested serializer that saves it
 * as its base item ID followed by its quantity and rebuilds it on load by looking that ID up in
 * ItemDatabase.
 */
using System.Collections.Generic;
using UnityEngine;

public class EquippableItem : BaseItemInstance, IEquippableItem
{
    public EquippableItem() { }

    public EquippableItem(Actor owner, BaseItem baseItem)
    {
        // When the caller gives no quantity, it comes from GetDefaultStackAmount.
        this.Initialize(owner, baseItem, GetDefaultStackAmount());
    }

    public EquippableItem(Actor owner, BaseItem baseItem, int quantity)
    {
        this.Initialize(owner, baseItem, quantity);
    }

    [Serialization.Serializer(typeof(EquippableItem))]
    public class SerializeSimpleItem : SerializerExtensionBase<EquippableItem>
    {
        public override IEnumerable<object> Save(EquippableItem target)
        {
            return new object[]
            {
                target.BaseItem.ID,
                target.Quantity
            };
        }

        public override object Load(object[] data, object instance)
        {
            var state = instance as EquippableItem;
            int read = 0;
            // Fields are read in the order Save wrote them: ID first, then quantity.
            var baseItem = ItemDatabase.Instance.GetBaseItem((string)data[read++]);
            if (baseItem == null)
            {
                return null;
            }
            int quantity = (int)data[read++];
            // The rebuilt item has a null owner.
            state = new EquippableItem(null, baseItem, quantity);
            return state;
        }
    }
}
