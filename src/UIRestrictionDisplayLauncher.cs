using System;
using UnityEngine;

/// <summary>
/// Opens the item window over the HUD from the scene's prefab.
/// </summary>
public static class UIRestrictionDisplayLauncher
{
    public enum RestrictionType
    {
        Restriction
    }

    public static UIRestrictionDisplay InstantiatePrefab()
    {
        GameObject prefab = WorldProperties.Instance != null ? WorldProperties.Instance.UIRestrictionsDisplay : null;
        if (prefab == null)
        {
            return null;
        }

        GameObject window = (GameObject)UnityEngine.Object.Instantiate(prefab);
        if (UINetworkBar.Instance != null)
        {
            UINetworkBar.Instance.ParentToUI(window.transform);
        }
        return window.GetComponent<UIRestrictionDisplay>();
    }

    /// <summary>
    /// Shows the item under the window's own header, with onClose told when the window closes.
    /// </summary>
    public static UIRestrictionDisplay InstantiatePrefab(Action onClose, BaseItem item, string icon, RestrictionType type)
    {
        UIRestrictionDisplay display = InstantiatePrefab();
        if (display != null)
        {
            display.closeEvent += onClose;
            display.Init(item, icon, null, string.Empty);
        }
        return display;
    }
}
