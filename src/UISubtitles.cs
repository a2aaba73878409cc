using UnityEngine;

/// <summary>
/// The subtitles on screen: the label the dialog writes its lines to.
/// </summary>
public class UISubtitles : MonoBehaviour
{
    [SerializeField]
    private UILabel label = null;

    public UILabel Label
    {
        get { return label; }
    }
}
