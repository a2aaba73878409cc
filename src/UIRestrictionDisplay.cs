using System;
using UnityEngine;

/// <summary>
/// The window over the HUD that shows an item: the one a restriction asks for, or the one just
/// acquired. A click on its close button tells the listeners and removes it.
/// </summary>
public class UIRestrictionDisplay : MonoBehaviour
{
    public event Action closeEvent;

    [SerializeField]
    private UILabel headerLabel = null;
    [SerializeField]
    private UILabel itemNameLabel = null;
    [SerializeField]
    private UITexture itemTexture = null;
    [SerializeField]
    private GenericUIClickButtonCallback closeButton = null;

    void Awake()
    {
        if (closeButton != null)
        {
            closeButton.RegisterCallback(Close);
        }
    }

    /// <summary>
    /// colorCode is an NGUI colour tag such as "[ff8a24]" for the item's name, or empty. A null
    /// header keeps the window's own.
    /// </summary>
    public void Init(BaseItem item, string icon, string header, string colorCode)
    {
        if (headerLabel != null && header != null)
        {
            headerLabel.text = header;
        }
        if (itemNameLabel != null && item != null)
        {
            itemNameLabel.text = string.IsNullOrEmpty(colorCode) ? item.DisplayName : colorCode + item.DisplayName + "[-]";
        }
        if (itemTexture != null)
        {
            itemTexture.mainTexture = string.IsNullOrEmpty(icon) ? null : Resources.Load("UI/" + icon, typeof(Texture)) as Texture;
        }
    }

    public void Close()
    {
        if (closeEvent != null)
        {
            closeEvent();
        }
        Destroy(gameObject);
    }
}
