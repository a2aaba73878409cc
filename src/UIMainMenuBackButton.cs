using UnityEngine;

/// <summary>
/// The main menu's back button: a click returns to the page the shown one was opened from. It fades
/// in when it appears and fades out with HideMotion.
/// </summary>
public class UIMainMenuBackButton : MonoBehaviour
{
    [SerializeField]
    private float motionDuration = 0.3f;

    void OnEnable()
    {
        TweenAlpha.Begin(gameObject, 0f, 0f);
        TweenAlpha.Begin(gameObject, motionDuration, 1f);
    }

    void OnClick()
    {
        UIMainMenu mainMenu = UIMainMenu.Instance;
        mainMenu.PlaySoundEffect("UI_MAINMENU_CHECKMARK");
        mainMenu.ChangeContent(mainMenu.GetBackContent(mainMenu.currentContent));
    }

    public void HideMotion()
    {
        TweenAlpha.Begin(gameObject, motionDuration, 0f);
    }
}
