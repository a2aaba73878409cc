/*
 * Plays the hover sound through the UIMainMenu singleton when hovering starts.
 */
using UnityEngine;

public class UIMainMenuPlayAudio_ScreenOnHover : MonoBehaviour
{
    void OnHover(bool isHovering)
    {
        // Hover ending passes false and plays nothing.
        if (isHovering)
        {
            Singleton<UIMainMenu>.Instance.PlaySoundEffect("UI_MAINMENU_HOVER");
        }
    }
}
