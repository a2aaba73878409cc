using System;
using UnityEngine;

/// <summary>
/// A row of the options menu with a list of named values; the entry chosen is saved.
/// </summary>
public class UIMainMenuOptionsDropDownElement : UIMainMenuOptionsElement
{
    [SerializeField]
    private UIPopupList popupList = null;

    private int initialIndex;
    private Action<int> setter;

    public UIPopupList PopupList
    {
        get
        {
            if (popupList == null)
            {
                popupList = GetComponentInChildren<UIPopupList>();
            }
            return popupList;
        }
    }

    /// <summary>
    /// Fills the list; setter gets the index of the entry chosen when the menu saves.
    /// </summary>
    public void InitializeValue(string[] entries, int selectedIndex, Action<int> setter)
    {
        this.setter = setter;
        initialIndex = selectedIndex;
        if (PopupList != null)
        {
            PopupList.items.Clear();
            PopupList.items.AddRange(entries);
            PopupList.SelectItem(selectedIndex, false);
        }
    }

    protected override bool HasChanges()
    {
        return PopupList != null && PopupList.selectedIndex != initialIndex;
    }

    public override void SaveOutOptions()
    {
        if (setter != null && PopupList != null && PopupList.selectedIndex >= 0)
        {
            setter(PopupList.selectedIndex);
            initialIndex = PopupList.selectedIndex;
        }
    }
}
