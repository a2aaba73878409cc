/*
 * Fills a two-button prompt from SetText and SetButtonCallbacks and forwards each button's click,
 * or a gamepad Confirm press, to the matching callback. Nothing here closes or hides the popup;
 * that is left to the callbacks. Until then, each new Confirm press calls the highlighted side's
 * callback again.
 */
using System;
using UnityEngine;

/// <summary>
/// A confirmation popup: a title, a message and two buttons, each calling its callback. With a
/// gamepad, Confirm presses the highlighted button (the left one, or the right one when
/// invertDefaultHighlight is set).
/// </summary>
public class UIPopupConfirmation : MonoBehaviour
{
    public bool invertDefaultHighlight = false;

    [SerializeField]
    private UILabel titleLabel = null;
    [SerializeField]
    private UILabel messageLabel = null;
    [SerializeField]
    private UILabel leftButtonLabel = null;
    [SerializeField]
    private UILabel rightButtonLabel = null;
    [SerializeField]
    private GenericUIClickButtonCallback leftButton = null;
    [SerializeField]
    private GenericUIClickButtonCallback rightButton = null;

    private Action leftCallback;
    private Action rightCallback;

    void Awake()
    {
        // Buttons are wired in Awake, before callbacks can be set; the handlers read the callback
        // fields at click time, so callbacks set later still take effect.
        if (leftButton != null)
        {
            leftButton.RegisterCallback(HandleLeftButton);
        }
        if (rightButton != null)
        {
            rightButton.RegisterCallback(HandleRightButton);
        }
    }

    public void SetText(string title, string message, string leftLabel, string rightLabel)
    {
        SetLabel(titleLabel, title);
        SetLabel(messageLabel, message);
        SetLabel(leftButtonLabel, leftLabel);
        SetLabel(rightButtonLabel, rightLabel);
    }

    public void SetButtonCallbacks(Action leftButtonCallback, Action rightButtonCallback)
    {
        leftCallback = leftButtonCallback;
        rightCallback = rightButtonCallback;
    }

    void Update()
    {
        // GetButtonDown is true only in the frame the button goes down, so holding Confirm calls
        // once.
        if (InGameOptions.Instance != null && InGameOptions.Instance.GamepadMode && RewiredWrapper.Hope != null && RewiredWrapper.Hope.GetButtonDown("Confirm"))
        {
            if (invertDefaultHighlight)
            {
                HandleRightButton();
            }
            else
            {
                HandleLeftButton();
            }
        }
    }

    private void HandleLeftButton()
    {
        // A side with no callback does nothing when pressed.
        if (leftCallback != null)
        {
            leftCallback();
        }
    }

    private void HandleRightButton()
    {
        if (rightCallback != null)
        {
            rightCallback();
        }
    }

    private static void SetLabel(UILabel label, string text)
    {
        // A missing label is skipped, so a popup built without one still fills the rest.
        if (label != null)
        {
            label.text = text;
        }
    }
}
