using UnityEngine;

/// <summary>
/// The network menu's help desk button: shown while the help desk is available, a click points the
/// way to the current objective.
/// </summary>
public class UINetworkHelpDeskButton : MonoBehaviour
{
    [SerializeField]
    private GameObject buttonRoot = null;

    void Update()
    {
        if (buttonRoot != null)
        {
            buttonRoot.SetActive(HelpDeskMgr.IsHelpDeskAvailable());
        }
    }

    void OnClick()
    {
        if (HelpDeskMgr.IsHelpDeskAvailable())
        {
            HelpDeskMgr.ActivateHelpDesk();
            if (UINetwork.Instance != null)
            {
                UINetwork.Instance.PlaySoundEffect("UI_Network_Select");
            }
        }
    }
}
