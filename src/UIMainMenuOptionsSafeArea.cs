using UnityEngine;

/// <summary>
/// The screen that shows the frame of the safe area over the menu, until its close button is
/// clicked.
/// </summary>
public class UIMainMenuOptionsSafeArea : MonoBehaviour
{
    [SerializeField]
    private GenericUIClickButtonCallback closeButton = null;

    void Start()
    {
        if (closeButton != null)
        {
            closeButton.RegisterCallback(Hide);
        }
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
