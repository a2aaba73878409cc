using UnityEngine;

/// <summary>
/// The label with the keyboard key bound to an action, shown on a button on desktop.
/// </summary>
[RequireComponent(typeof(UILabel))]
public class UIPCHotkey : MonoBehaviour
{
    public RepubliqueKeyBindingIdentifier HotkeyType;

    void Start()
    {
        RefreshKeyBindText();
    }

    /// <summary>
    /// Shows the first key bound, or nothing when none is.
    /// </summary>
    public void RefreshKeyBindText()
    {
        KeyCode[] keyCodes = RepubliqueKeyBindings.GetKeyCodes(HotkeyType);
        GetComponent<UILabel>().text = keyCodes != null && keyCodes.Length > 0 ? keyCodes[0].ToString() : string.Empty;
    }
}
