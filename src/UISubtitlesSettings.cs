using UnityEngine;

/// <summary>
/// The look of the subtitles: screens that need it put a coloured background behind them, and take
/// it away when they close.
/// </summary>
public class UISubtitlesSettings : MonoBehaviour
{
    private static UISubtitlesSettings instance = null;

    [SerializeField]
    private UIWidget background = null;

    public static UISubtitlesSettings Instance
    {
        get { return instance; }
    }

    void Awake()
    {
        instance = this;
        HideBackground();
    }

    void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    public void EnableBackground(Color color)
    {
        if (background != null)
        {
            background.color = color;
            background.enabled = true;
        }
    }

    public void HideBackground()
    {
        if (background != null)
        {
            background.enabled = false;
        }
    }
}
