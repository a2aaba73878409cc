using UnityEngine;

/// <summary>
/// The black and white image effect of the main camera. The network mode turns it on for its
/// control states; it draws only while on.
/// </summary>
public class MonochromeFilter : MonoBehaviour
{
    private bool enabledByControlState;

    public bool EnabledByControlState
    {
        get { return enabledByControlState; }
        set
        {
            enabledByControlState = value;
            enabled = value;
        }
    }
}
