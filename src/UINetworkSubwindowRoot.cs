using UnityEngine;

/// <summary>
/// A window showing one picture with a title and a description over the HUD. A click on its close
/// button tells the listeners and removes the window.
/// </summary>
public class UINetworkSubwindowRoot : MonoBehaviour
{
    public delegate void OnSubwindowCloseEventHandler();

    public OnSubwindowCloseEventHandler OnSubwindowCloseDelegate;

    [SerializeField]
    private UILabel labelTitle = null;
    [SerializeField]
    private UILabel labelDescription = null;
    [SerializeField]
    private UITexture imageTexture = null;
    [SerializeField]
    private GenericUIClickButtonCallback closeButton = null;

    public UILabel LabelTitle
    {
        get { return labelTitle; }
    }

    public UILabel LabelDescription
    {
        get { return labelDescription; }
    }

    public UITexture ImageTexture
    {
        get { return imageTexture; }
    }

    void Start()
    {
        if (closeButton != null)
        {
            closeButton.RegisterCallback(Close);
        }
    }

    public void Close()
    {
        if (OnSubwindowCloseDelegate != null)
        {
            OnSubwindowCloseDelegate();
        }
        Destroy(gameObject);
    }

    /// <summary>
    /// Scales the picture to its texture's aspect ratio, inside the frame the widget had.
    /// </summary>
    public void SetTextureOnOriginalAspectRatioAndFit()
    {
        if (imageTexture == null || imageTexture.mainTexture == null)
        {
            return;
        }

        Texture texture = imageTexture.mainTexture;
        float scale = Mathf.Min((float)imageTexture.width / texture.width, (float)imageTexture.height / texture.height);
        imageTexture.SetDimensions(Mathf.RoundToInt(texture.width * scale), Mathf.RoundToInt(texture.height * scale));
    }
}
