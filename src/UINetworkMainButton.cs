using UnityEngine;

/// <summary>
/// One of the network menu's main buttons as the gamepad walks through them: the selected one is
/// lit, the others dimmed. Only a shown, clickable button can be selected.
/// </summary>
public class UINetworkMainButton : MonoBehaviour
{
    private const float UI_ANIM_TIME = 0.4f;

    [SerializeField]
    private UIWidget buttonWidget = null;

    private bool selected;

    private UIWidget ButtonWidget
    {
        get
        {
            if (buttonWidget == null)
            {
                buttonWidget = GetComponentInChildren<UIWidget>();
            }
            return buttonWidget;
        }
    }

    public void Select()
    {
        if (!selected)
        {
            selected = true;
            SetColor(NetworkMode.COLOR_SELECTED, false);
        }
    }

    public void Deselect(bool immediate = false)
    {
        selected = false;
        SetColor(NetworkMode.COLOR_DESELECTED, immediate);
    }

    public bool ShouldBeSelectable()
    {
        Collider buttonCollider = GetComponent<Collider>();
        return gameObject.activeInHierarchy && (buttonCollider == null || buttonCollider.enabled);
    }

    private void SetColor(Color color, bool immediate)
    {
        UIWidget widget = ButtonWidget;
        if (widget == null)
        {
            return;
        }

        TweenColor.Begin(widget.gameObject, immediate ? 0f : UI_ANIM_TIME, color);
        if (immediate)
        {
            widget.color = color;
        }
    }
}
