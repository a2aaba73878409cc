/*
 * Plays the settings sound through the UIMainMenu singleton on release.
 */
using UnityEngine;

public class UIMainMenuPlayAudio_SlidersOnClick : MonoBehaviour
{
    void OnPress(bool isDown)
    {
        // The press itself passes true and plays nothing.
        if (isDown == false)
        {
            Singleton<UIMainMenu>.Instance.PlaySoundEffect("UI_MAINMENU_SETTING_SFX");
        }
    }
}
