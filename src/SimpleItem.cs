/*
 * Defines a plain item instance built from a base item and a quantity, with a nested serializer
 * that stores the base item ID and quantity and recreates the item through ItemDatabase.
 */
using System.Collections.Generic;
using UnityEngine;

public class SimpleItem : BaseItemInstance
{
    private SimpleItem() { }

    public SimpleItem(Actor owner, BaseItem baseItem)
    {
        // Without an explicit quantity, the stack size comes from GetDefaultStackAmount.
        this.Initialize(owner, baseItem, GetDefaultStackAmount());
    }

    public SimpleItem(Actor owner, BaseItem baseItem, int quantity)
    {
        this.Initialize(owner, baseItem, quantity);
    }

    [Serialization.Serializer(typeof(SimpleItem))]
    public class SerializeSimpleItem : SerializerExtensionBase<SimpleItem>
    {
        public override IEnumerable<object> Save(SimpleItem target)
        {
            return new object[]
            {
                target.BaseItem.ID,
                target.Quantity
            };
        }

        public override object Load(object[] data, object instance)
        {
            var state = instance as SimpleItem;
            int read = 0;
            var baseItem = ItemDatabase.Instance.GetBaseItem((string)data[read++]);
            if (baseItem == null)
            {
                // An unknown ID makes Load yield null instead of an item.
                return null;
            }
            int quantity = (int)data[read++];
            // The loaded item starts with a null owner.
            state = new SimpleItem(null, baseItem, quantity);
            return state;
        }
    }
}
