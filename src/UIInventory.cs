/*
 * Keeps a static handle to the latest awakened screen. Once the UICollectManager on the same
 * object reports it is ready, ChangeContent fills the item list from it; until then the list stays
 * as it was. The screen switches between that list and the passport panel, and SetInventoryStyle
 * picks whether the sidebar shows and which view opens first. Close only raises CloseInventory,
 * while Destroy removes the game object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The inventory screen: the tabs of collected items of one inventory, built by its
/// UICollectManager, and the passport of its owner. Close tells the listeners, who destroy it.
/// </summary>
public class UIInventory : MonoBehaviour
{
    public enum ContentType
    {
        Equipment,
        Communique,
        PetriDishes,
        BannedBooks,
        GameCartridges
    }

    public enum InventoryStyle
    {
        FULL_INVENTORY,
        FULL_INVENTORY_NO_SIDEBAR,
        ONLY_PASSPORT,
        ONLY_PASSPORT_AND_CONTRABAND
    }

    /// <summary>
    /// Set in Awake and cleared in OnDestroy only while it still points to this screen.
    /// </summary>
    private static UIInventory instance = null;

    public event Action<UIInventory> CloseInventory;

    [SerializeField]
    private UIInventoryItemList inventoryList = null;
    [SerializeField]
    private UITexture selectedItemTexture = null;
    [SerializeField]
    private UIPassportPanel passportPanel = null;
    [SerializeField]
    private GameObject sidebar = null;
    [SerializeField]
    private GenericUIClickButtonCallback closeButton = null;

    private UICollectManager collectManager;
    /// <summary>
    /// False until OnUICollectManagerInitialized is called; before that ChangeContent returns
    /// without touching the list.
    /// </summary>
    private bool collectManagerInitialized;

    public static UIInventory Instance
    {
        get { return instance; }
    }

    public UIInventoryItemList InventoryList
    {
        get { return inventoryList; }
    }

    public UITexture SelectedItemTexture
    {
        get { return selectedItemTexture; }
    }

    void Awake()
    {
        instance = this;
        collectManager = GetComponent<UICollectManager>();
        if (closeButton != null)
        {
            closeButton.RegisterCallback(Close);
        }
    }

    void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    public void OnUICollectManagerInitialized()
    {
        collectManagerInitialized = true;
    }

    /// <summary>
    /// Shows the items of one tab. With a filter only the items it keeps are shown.
    /// </summary>
    public void ChangeContent(ContentType contentType, bool immediate, MasterInventory.ItemFilterDelegate filter = null)
    {
        // The passport is hidden first, even when the list is left unfilled below.
        ShowPassport(false, false);

        if (!collectManagerInitialized || inventoryList == null)
        {
            return;
        }

        List<UICollectManager.CollectedItem> items = collectManager.GetItemListBasedOnContentType(contentType);
        if (items != null && filter != null)
        {
            // Entries without an item instance are dropped as well, so the filter is never given
            // null.
            items = items.FindAll(item => item.ItemInstance != null && filter(item.ItemInstance));
        }

        // A null list from the manager becomes an empty one, and every existing tile gets hidden.
        inventoryList.SetItems(items ?? new List<UICollectManager.CollectedItem>());
        if (immediate)
        {
            // immediate also scrolls the list back to its start.
            inventoryList.ResetPosition();
        }
    }

    public void SetInventoryStyle(InventoryStyle style)
    {
        if (sidebar != null)
        {
            // Only FULL_INVENTORY shows the sidebar; the other three styles hide it.
            sidebar.SetActive(style == InventoryStyle.FULL_INVENTORY);
        }

        // FULL_INVENTORY and FULL_INVENTORY_NO_SIDEBAR open no view here.
        if (style == InventoryStyle.ONLY_PASSPORT)
        {
            ShowPassport(true, true);
        }
        else if (style == InventoryStyle.ONLY_PASSPORT_AND_CONTRABAND)
        {
            ChangeContent(ContentType.Equipment, true);
        }
    }

    /// <summary>
    /// The passport covers the item list while it shows; its close button shows when asked for.
    /// </summary>
    public void ShowPassport(bool show, bool showCloseButton)
    {
        if (passportPanel != null)
        {
            passportPanel.gameObject.SetActive(show);
            if (show)
            {
                passportPanel.ActivateCloseButton(showCloseButton);
            }
        }

        // Hiding the passport leaves the texture as it is.
        if (show && selectedItemTexture != null)
        {
            selectedItemTexture.gameObject.SetActive(false);
        }
    }

    public void Close()
    {
        if (CloseInventory != null)
        {
            // The screen stays until a listener calls Destroy.
            CloseInventory(this);
        }
    }

    public void Destroy()
    {
        UnityEngine.Object.Destroy(gameObject);
    }
}
