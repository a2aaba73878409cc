using UnityEngine;

/// <summary>
/// The network menu's button that opens the player's inventory.
/// </summary>
public class UINetworkOpenInventoryButton : MonoBehaviour
{
    void OnClick()
    {
        Actor player = Actor.GetPlayer();
        if (player != null)
        {
            player.ToggleInventoryMenu();
            if (UINetwork.Instance != null)
            {
                UINetwork.Instance.PlaySoundEffect("UI_Network_Select");
            }
        }
    }
}
