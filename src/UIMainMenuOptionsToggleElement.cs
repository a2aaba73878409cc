/*
 * Remembers the state the toggle was given so the base class can tell whether it was flipped. On
 * save, the setter gets the current state, which becomes the new starting state.
 */
using System;
using UnityEngine;

/// <summary>
/// An on/off row of the options menu.
/// </summary>
public class UIMainMenuOptionsToggleElement : UIMainMenuOptionsElement
{
    [SerializeField]
    private UIMainMenuToggle toggle = null;

    private bool initialValue;
    private Action<bool> setter;

    public UIMainMenuToggle Toggle
    {
        get
        {
            if (toggle == null)
            {
                toggle = GetComponentInChildren<UIMainMenuToggle>();
            }
            return toggle;
        }
    }

    public void InitializeValue(bool value, Action<bool> setter)
    {
        initialValue = value;
        this.setter = setter;
        if (Toggle != null)
        {
            Toggle.isChecked = value;
            Toggle.StartAnimation(false);
        }
    }

    protected override bool HasChanges()
    {
        return Toggle != null && Toggle.isChecked != initialValue;
    }

    public override void SaveOutOptions()
    {
        if (setter != null && Toggle != null)
        {
            setter(Toggle.isChecked);
            // Resetting the start makes HasChanges false again until the next flip, so a saved
            // change isn't reported twice.
            initialValue = Toggle.isChecked;
        }
    }
}
