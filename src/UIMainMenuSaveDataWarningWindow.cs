using UnityEngine;

/// <summary>
/// The window that warns about the save data of an episode. It shows over the menu until its close
/// button is clicked.
/// </summary>
public class UIMainMenuSaveDataWarningWindow : MonoBehaviour
{
    [SerializeField]
    private GenericUIClickButtonCallback closeButton = null;

    void Start()
    {
        if (closeButton != null)
        {
            closeButton.RegisterCallback(Close);
        }
    }

    public void Show(ProgressionDatabase.Episode episode)
    {
        gameObject.SetActive(true);
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }
}
