/*
 * Awake registers each of the three buttons with its own ButtonType, and Show stores a callback
 * and activates the window. A click hides the window and hands that button's type to the stored
 * callback once.
 */
using System;
using UnityEngine;

/// <summary>
/// The window that asks for the difficulty of a new game. It reports the button clicked and closes.
/// </summary>
public class UIMainMenuDifficultySelectWindow : MonoBehaviour
{
    public enum ButtonType
    {
        Close,
        NormalMode,
        StoryMode
    }

    [SerializeField]
    private GenericUIClickButtonCallback closeButton = null;
    [SerializeField]
    private GenericUIClickButtonCallback normalModeButton = null;
    [SerializeField]
    private GenericUIClickButtonCallback storyModeButton = null;

    /// <summary>
    /// Held only between Show and the next click; a second Show before a click replaces it.
    /// </summary>
    private Action<ButtonType> onButtonClick;

    void Awake()
    {
        if (closeButton != null)
        {
            closeButton.RegisterCallback<ButtonType>(HandleButtonClick, ButtonType.Close);
        }
        if (normalModeButton != null)
        {
            normalModeButton.RegisterCallback<ButtonType>(HandleButtonClick, ButtonType.NormalMode);
        }
        if (storyModeButton != null)
        {
            storyModeButton.RegisterCallback<ButtonType>(HandleButtonClick, ButtonType.StoryMode);
        }
    }

    public void Show(Action<ButtonType> onButtonClick)
    {
        this.onButtonClick = onButtonClick;
        gameObject.SetActive(true);
    }

    private void HandleButtonClick(ButtonType buttonType)
    {
        gameObject.SetActive(false);

        // Taken and cleared before the call, so a callback that calls Show again keeps its new
        // callback, and a further click without a new Show reports nothing.
        Action<ButtonType> callback = onButtonClick;
        onButtonClick = null;
        if (callback != null)
        {
            callback(buttonType);
        }
    }
}
