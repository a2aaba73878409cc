using UnityEngine;

/// <summary>
/// The first-person part of a level. During an interactive section the phone prompts stay off.
/// </summary>
public class FPSModeManager : MonoBehaviour
{
    private static FPSModeManager instance = null;

    [SerializeField]
    private bool interactiveSection = false;

    public static FPSModeManager Instance
    {
        get { return instance; }
    }

    public bool InteractiveSection
    {
        get { return interactiveSection; }
        set { interactiveSection = value; }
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
}
