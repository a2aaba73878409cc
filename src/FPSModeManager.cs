using UnityEngine;

/// <summary>
/// The first-person part of a level. During an interactive section the phone prompts stay off.
/// </summary>
public class FPSModeManager : Singleton<FPSModeManager>
{
    [SerializeField]
    private bool interactiveSection = false;

    public bool InteractiveSection
    {
        get { return interactiveSection; }
    }
}
