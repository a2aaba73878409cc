using UnityEngine;

/// <summary>
/// Base of the buttons that act on NGUI's click message. While clicks are disabled the click is
/// ignored; subclasses hear when clicking is disabled or enabled again.
/// </summary>
public abstract class UIButtonMessageHandler : MonoBehaviour
{
    private bool clickEnabled = true;

    public bool ClickEnabled
    {
        get { return clickEnabled; }
        set
        {
            if (clickEnabled == value)
            {
                return;
            }

            clickEnabled = value;
            if (clickEnabled)
            {
                HandleOnClickEnabled();
            }
            else
            {
                HandleOnClickDisabled();
            }
        }
    }

    private void OnClick()
    {
        if (clickEnabled)
        {
            HandleOnClick();
        }
    }

    protected abstract void HandleOnClick();

    protected virtual void HandleOnClickDisabled()
    {
    }

    protected virtual void HandleOnClickEnabled()
    {
    }
}
