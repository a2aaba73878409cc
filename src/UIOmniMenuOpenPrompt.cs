using UnityEngine;

/// <summary>
/// The gamepad prompt that the OMNI menu can be opened; the menu opens only while it shows.
/// </summary>
public class UIOmniMenuOpenPrompt : MonoBehaviour
{
    private static UIOmniMenuOpenPrompt instance = null;

    public static UIOmniMenuOpenPrompt Instance
    {
        get { return instance; }
    }

    void Awake()
    {
        instance = this;
    }

    void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    public bool IsOmniMenuAvailable()
    {
        return isActiveAndEnabled && (NetworkMode.Instance == null || NetworkMode.Instance.state == NetworkMode.State.IDLE);
    }
}
