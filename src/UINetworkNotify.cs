/*
 * Lights its notice icon while UINetworkNotifyList holds a pending notice of this button's kind,
 * and redraws on each change the list raises. It also watches the player's inventory and reports
 * each newly added item to the list, which marks the Expand kind pending.
 */
using UnityEngine;

/// <summary>
/// The notice icon on a network button: shown while a notice of its kind is pending. It also
/// reports the items the player picks up as new.
/// </summary>
public class UINetworkNotify : MonoBehaviour
{
    public enum ENotifyType
    {
        CooperCall,
        Expand,
        Map,
        Weapon
    }

    [SerializeField]
    private ENotifyType notifyType = ENotifyType.Expand;
    [SerializeField]
    private UIWidget notifyIcon = null;
    [SerializeField]
    private Vector3 gamepadIconOffset = Vector3.zero;

    private MasterInventory playerInventory;
    private bool repositionedForGamepad;

    void OnEnable()
    {
        UINetworkNotifyList.OnNotifyChanged += Refresh;
        // Redraws at once, because changes raised while the component was disabled went unheard.
        Refresh();
    }

    void OnDisable()
    {
        UINetworkNotifyList.OnNotifyChanged -= Refresh;
    }

    void Start()
    {
        Actor player = Actor.GetPlayer();
        playerInventory = player != null ? player.GetInventory() : null;
        if (playerInventory != null)
        {
            // Every instance subscribes, so one new item can be reported several times; the list's
            // sets keep one copy but raise a change each time.
            playerInventory.OnItemAdded += HandleItemAdded;
        }
    }

    void OnDestroy()
    {
        if (playerInventory != null)
        {
            playerInventory.OnItemAdded -= HandleItemAdded;
        }
    }

    public void RepositionNotifyIconForGamepad()
    {
        // The flag keeps the offset from being added twice when this is called again.
        if (notifyIcon != null && !repositionedForGamepad)
        {
            notifyIcon.transform.localPosition += gamepadIconOffset;
            repositionedForGamepad = true;
        }
    }

    private void HandleItemAdded(MasterInventory inventory, BaseItemInstance itemInstance, bool newItemAdd)
    {
        if (newItemAdd && itemInstance != null && itemInstance.BaseItem != null)
        {
            UINetworkNotifyList.NotifyItem(itemInstance.BaseItem.ID);
        }
    }

    private void Refresh()
    {
        if (notifyIcon != null)
        {
            notifyIcon.enabled = UINetworkNotifyList.IsNotifyActive(notifyType);
        }
    }
}
