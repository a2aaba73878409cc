using System;
using UnityEngine;

/// <summary>
/// Asks whether to keep a new screen resolution. Keep closes it; revert, or no answer before the
/// countdown runs out, calls back to go back to the old resolution.
/// </summary>
[RequireComponent(typeof(UIPopupConfirmation))]
public class UIMainMenuPopupResolutionDialog : MonoBehaviour
{
    [SerializeField]
    private float timeToRevert = 15f;
    [SerializeField]
    private UILabel countdownLabel = null;

    private Action revertCallback;
    private float timeLeft;

    public void Initialize(Action revertCallback)
    {
        this.revertCallback = revertCallback;
        timeLeft = timeToRevert;

        UIPopupConfirmation popupConfirmation = GetComponent<UIPopupConfirmation>();
        popupConfirmation.SetButtonCallbacks(HandleKeepButton, HandleRevertButton);
    }

    void Update()
    {
        timeLeft -= Time.unscaledDeltaTime;
        if (countdownLabel != null)
        {
            countdownLabel.text = Mathf.CeilToInt(Mathf.Max(timeLeft, 0f)).ToString();
        }
        if (timeLeft <= 0f)
        {
            HandleRevertButton();
        }
    }

    private void HandleKeepButton()
    {
        revertCallback = null;
        gameObject.SetActive(false);
    }

    private void HandleRevertButton()
    {
        Action callback = revertCallback;
        revertCallback = null;
        gameObject.SetActive(false);
        if (callback != null)
        {
            callback();
        }
    }
}
