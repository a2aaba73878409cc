/*
 * Tracks one owned stack of a BaseItem: its quantity, its owner and whether it shows in the
 * inventory. It raises events when the quantity, ownership or discard status changes. Initialize
 * must run before any quantity call, because AdjustQuantity and SetQuantity read the base item's
 * stackable flag and cap. AdjustQuantity clamps the count to the range 0 to MaxQuantity and hands
 * back whatever did not fit. When the stack drops below one, it asks the owner's inventory to
 * discard the item. Virtual hooks for default stack size, ownership, discard, Save and Load let
 * subclasses add behaviour.
 */
using System;
using UnityEngine;

public class BaseItemInstance : ISerializable
{
    // Events
    public delegate void ItemQuantityChangeEvenHandler();
    public event ItemQuantityChangeEvenHandler OnItemQuantityChange;

    public delegate void ItemOwnershipChangeEventHandler();
    public event ItemOwnershipChangeEventHandler OnItemOwnershipChange;

    public delegate void ItemDiscardEventHandler();
    public event ItemDiscardEventHandler OnItemDiscard;

    // Parameters
    private BaseItem _baseItem;
    private int _quantity;
    private bool _visibleOnInventory;
    private Actor _owner;

    // Properties
    public BaseItem BaseItem { get { return _baseItem; } }
    public int Quantity { get { return _quantity; } }
    public Actor Owner
    {
        get { return _owner; }
        // OnOwnerTransferring fires only when an existing owner is replaced by a different one,
        // before the field changes. OnOwnerTransferred runs on every set, including the first
        // assignment and setting the same owner again.
        set
        {
            if (_owner != null && _owner != value)
            {
                OnOwnerTransferring();
            }
            _owner = value;
            OnOwnerTransferred();
        }
    }
    public bool VisibleOnInventory { get { return _visibleOnInventory; } set { _visibleOnInventory = value; } }

    /// <summary>
    /// Sets the owner field directly, so neither ownership hook runs. The quantity goes through
    /// SetQuantity and is clamped, which needs _baseItem assigned first. No quantity event is
    /// raised here.
    /// </summary>
    public void Initialize(Actor owner, BaseItem baseItem, int quantity)
    {
        _baseItem = baseItem;
        SetQuantity(quantity);
        _owner = owner;
    }

    public virtual int GetDefaultStackAmount()
    {
        return 1;
    }

    protected void MessageQuantityChanged()
    {
        if ( OnItemQuantityChange != null )
        {
            OnItemQuantityChange();
        }
    }

    /// <summary>
    /// Exchanges the quantities of two stacks with the same item ID when both are swappable, and
    /// returns false in any other case. No quantity events are raised and neither count is checked
    /// against MaxQuantity.
    /// </summary>
    public static bool SwapQuantity(BaseItemInstance itemA, BaseItemInstance itemB)
    {
        if (itemA != null && itemB != null && itemA._baseItem.IsSwappable && itemB._baseItem.IsSwappable)
        {
            if (itemA.BaseItem.ID == itemB.BaseItem.ID)
            {
                int temp = itemA._quantity;
                itemA._quantity = itemB._quantity;
                itemB._quantity = temp;
                return true;
            }
        }
        return false;
    }

    public virtual bool AdjustQuantity(int delta)
    {
        int dummy;
        return AdjustQuantity(delta, out dummy);
    }

    /// <summary>
    /// Non-stackable items are never changed: the whole delta comes back as remainder and the call
    /// returns false. For stackable items it returns true even when delta is zero.
    /// </summary>
    public virtual bool AdjustQuantity(int delta, out int remainder)
    {

        bool changed = false;

        if ( _baseItem.IsStackable )
        {
            int newQuantity = _quantity + delta;
            if (delta > 0)
            {
                // Example: quantity 8, cap 10 and delta 5 give newQuantity 13, a remainder of 3
                // and a quantity of 10.
                if (newQuantity > _baseItem.MaxQuantity)
                {
                    remainder = newQuantity - _baseItem.MaxQuantity;
                    _quantity = _baseItem.MaxQuantity;
                }
                else if ( newQuantity < _quantity ) // Overflow
                {
                    // The int addition wrapped past int.MaxValue. The excess is rebuilt from the
                    // wrapped sum by measuring from int.MinValue and adding the span from the cap
                    // up to int.MaxValue.
                    remainder = (newQuantity - (int.MinValue)) + ((int.MaxValue) - _baseItem.MaxQuantity);
                    _quantity = _baseItem.MaxQuantity;
                }
                else
                {
                    remainder = 0;
                    _quantity = newQuantity;
                }
            }
            else if ( delta < 0 )
            {
                // Example: quantity 2 and delta -5 give newQuantity -3, a remainder of 3 and a
                // quantity of 0.
                if (newQuantity < 0)
                {
                    remainder = -newQuantity;
                    _quantity = 0;
                }
                else if ( newQuantity > _quantity ) // Underflow
                {
                    // A negative delta that wrapped past int.MinValue empties the stack and
                    // reports int.MaxValue as the remainder.
                    remainder = int.MaxValue;
                    _quantity = 0;
                }
                else
                {
                    remainder = 0;
                    _quantity = newQuantity;
                }
            }
            else
            {
                remainder = 0;
            }

            // Runs for any delta, including zero, whenever the stack is below one. An emptied
            // stack is discarded from the owner's inventory, except a Vendible item while gamepad
            // mode is on, which stays at zero. Nothing is discarded when there is no owner or the
            // owner has no inventory.
            if (_quantity < 1)
            {
                if (!(InGameOptions.Instance.GamepadMode && _baseItem.ItemType == EItemType.Vendible))
                {
                    if (_owner != null)
                    {
                        MasterInventory inventory = _owner.GetInventory();
                        if (inventory != null)
                        {
                            inventory.DiscardItem(_baseItem);
                        }
                    }
                }
            }
            changed = true;
        }
        else
        {
            remainder = delta;
        }

        // The quantity event fires after any discard request, and only for stackable items.
        if (OnItemQuantityChange != null && changed)
        {
            OnItemQuantityChange();
        }

        return changed;
    }

    /// <summary>
    /// Stackable items are clamped into 0 to MaxQuantity and the call returns true. Non-stackable
    /// items accept only 0 or 1; any other value leaves the quantity unchanged and returns false.
    /// Unlike AdjustQuantity, this raises no event and never discards.
    /// </summary>
    public virtual bool SetQuantity(int newQuantity)
    {
        if (_baseItem.IsStackable)
        {
            if (newQuantity < 0)
            {
                _quantity = 0;
            }
            else if (newQuantity > _baseItem.MaxQuantity)
            {
                _quantity = _baseItem.MaxQuantity;
            }
            else
            {
                _quantity = newQuantity;
            }

            return true;
        }
        else
        {
            if (newQuantity == 0 || newQuantity == 1)
            {
                _quantity = newQuantity;
                return true;
            }
        }

        return false;
    }

    public virtual void OnOwnerTransferring()
    {
        if (OnItemOwnershipChange != null)
        {
            OnItemOwnershipChange();
        }
    }

    public virtual void OnOwnerTransferred()
    {

    }

    public virtual void OnDiscard()
    {
        if ( OnItemDiscard != null )
        {
            OnItemDiscard();
        }
    }

    public virtual void Save()
    {
    }

    public virtual void Load()
    {
    }

    /// <summary>
    /// Items match by base item ID using ordinal string comparison. A null ID matches only a null
    /// argument.
    /// </summary>
    public bool CompareBaseItem(string baseItemId)
    {
        return string.Equals(_baseItem.ID, baseItemId);
    }

    /// <summary>
    /// other and its base item must be non-null.
    /// </summary>
    public bool CompareBaseItem(BaseItemInstance other)
    {
        return string.Equals(_baseItem.ID, other._baseItem.ID);
    }
}
