using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The scrolling grid of item tiles of the inventory screen. Tiles are made from the prefab as
/// needed and reused; those left over are hidden.
/// </summary>
public class UIInventoryItemList : MonoBehaviour
{
    [SerializeField]
    private UIGooglePlayButton googleClickButton = null;
    [SerializeField]
    private UIItemTile tilePrefab = null;
    [SerializeField]
    private UIGrid grid = null;
    [SerializeField]
    private UIScrollView scrollView = null;

    private readonly List<UIItemTile> tiles = new List<UIItemTile>();

    public UIGooglePlayButton GoogleClickButton
    {
        get { return googleClickButton; }
    }

    public void SetItems(List<UICollectManager.CollectedItem> items)
    {
        GameObject parent = grid != null ? grid.gameObject : gameObject;
        while (tiles.Count < items.Count)
        {
            tiles.Add(NGUITools.AddChild(parent, tilePrefab.gameObject).GetComponent<UIItemTile>());
        }

        for (int i = 0; i < tiles.Count; ++i)
        {
            bool used = i < items.Count;
            tiles[i].gameObject.SetActive(used);
            if (!used)
            {
                continue;
            }

            if (items[i].IsPassport)
            {
                tiles[i].SetPassportTile();
            }
            else
            {
                tiles[i].SetItem(items[i].ItemInstance);
            }
            tiles[i].SetTileVisualState(true);
        }

        if (grid != null)
        {
            grid.Reposition();
        }
    }

    public void ResetPosition()
    {
        if (scrollView != null)
        {
            scrollView.ResetPosition();
        }
    }

    /// <summary>
    /// After the layout has settled: the list starts at its top.
    /// </summary>
    public void FinalizeScrollviewPosition()
    {
        if (grid != null)
        {
            grid.Reposition();
        }
        ResetPosition();
    }
}
