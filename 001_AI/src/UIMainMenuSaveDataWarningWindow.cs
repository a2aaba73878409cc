using UnityEngine;

/// <summary>
/// The window that warns about the save data of an episode. It shows over the menu until its close
/// button is clicked.
/// </summary>
public class UIMainMenuSaveDataWarningWindow : MonoBehaviour
{
    [SerializeField]
    private GenericUIClickButtonCallback closeButton = null;

    private ProgressionDatabase.Episode episode;

    public ProgressionDatabase.Episode Episode
    {
        get { return episode; }
    }

    void Start()
    {
        if (closeButton != null)
        {
            closeButton.RegisterCallback(Close);
        }
    }

    public void Show(ProgressionDatabase.Episode episode)
    {
        this.episode = episode;
        gameObject.SetActive(true);
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }
}
