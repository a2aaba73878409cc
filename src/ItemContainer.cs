/*
 * Holds PickUpItems that an actor takes in one call, optionally behind a lock. Awake strips null
 * entries and looks up UsageRestrictions on the same object. The container starts locked only when
 * those restrictions report themselves restrictive. Unlock clears the lock and reports the use to
 * the restrictions, and PickUpItemsInside does nothing while locked.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class ItemContainer : MonoBehaviour, ILockable
{
    #region Enumerations

    public enum IconType
    {
        Locker,
        WallBox,
        DeskBox
    }

    #endregion

    #region Fields

    [SerializeField] private IconType iconType;
    [SerializeField] private List<PickUpItem> pickupItemsInside;

    private bool _isLocked;
    private UsageRestrictions _usageRestrictions;

    #endregion

    #region Properties

    public bool IsLocked { get { return _isLocked; } }

    #endregion

    #region Public Methods

    public IconType GetIconType() { return iconType; }

    public bool CanBeLocked()
    {
        // Returns false until Awake has looked up the restrictions.
        return _usageRestrictions != null && _usageRestrictions.IsRestrictive();
    }

    public void Unlock(Actor unlockingActor = null)
    {
        // The lock is cleared and OnUsed is reported even if the container was already unlocked.
        _isLocked = false;

        if (_usageRestrictions != null)
        {
            _usageRestrictions.OnUsed(unlockingActor);
        }
    }

    #endregion

    #region Private Methods

    private void Awake()
    {
        ValidateProperties();
        SetupInitialLockState();
    }

    private void SetupInitialLockState()
    {
        _usageRestrictions = GetComponent<UsageRestrictions>();
        _isLocked = CanBeLocked();
    }

    private void ValidateProperties()
    {
        for (int i = pickupItemsInside.Count - 1; i >= 0; i--)
        {
            if (pickupItemsInside[i] == null)
            {
                pickupItemsInside.RemoveAt(i);
            }
        }

    }


    public void PickUpItemsInside(Actor actor)
    {
        if (!_isLocked)
        {
            // The loop walks backwards so that RemoveAt never shifts an item that has not been
            // visited yet.
            for (int i = pickupItemsInside.Count - 1; i >= 0; i--)
            {
                PickUpItem item = pickupItemsInside[i];
                if (item != null && !item.Spent)
                {

                    int pickUpResult = item.PickUp(actor);

                    // Any other result leaves the item in the list, so it is offered again on the
                    // next call unless it becomes spent.
                    if (pickUpResult == PickUpItem.PickUpSuccessObjectRemoved)
                    {
                        pickupItemsInside.RemoveAt(i);
                    }

                }
                else
                {
                    pickupItemsInside.RemoveAt(i);
                }
            }

        }
    }

    #endregion
	
	// Helpers
	public int GetItemCount()
	{
      
        if (pickupItemsInside != null)
        {
            // Null and spent entries are left out, the same ones PickUpItemsInside would discard.
            return pickupItemsInside.Count(item => item != null && !item.Spent);
        }
        else
        {
            return 0;
        }
	}

}
