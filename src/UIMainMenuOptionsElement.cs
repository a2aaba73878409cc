using UnityEngine;

/// <summary>
/// One row of the options menu: a label and a control whose value is written to the options only
/// when the menu saves. A row marked as needing a restart reports its unsaved change.
/// </summary>
public abstract class UIMainMenuOptionsElement : MonoBehaviour
{
    [SerializeField]
    private UILabel label = null;
    [SerializeField]
    private bool requiresRestart = false;

    public virtual void InitializeText(string text)
    {
        if (label != null)
        {
            label.text = text;
        }
    }

    public bool HasChangesRequiringRestart()
    {
        return requiresRestart && HasChanges();
    }

    protected abstract bool HasChanges();

    public abstract void SaveOutOptions();

    /// <summary>
    /// The menu closes: any list the row opened closes with it.
    /// </summary>
    public virtual void Hide()
    {
        UIPopupList popupList = GetComponentInChildren<UIPopupList>();
        if (popupList != null && popupList.isOpen)
        {
            popupList.Close();
        }
    }
}
