/*
 * Drives an on/off switch in the main menu options: a handle slides between x = -15 and +15 while
 * a white background fades between alpha 0 and 1. Start places both without animation to match
 * isChecked. A click flips isChecked and then animates toward the new state. Other code can set
 * the public isChecked and call one of the StartAnimation overloads to bring the visuals in line.
 */
using System.Linq;
using UnityEngine;
using PlatformVersioningSystem;

[RequireComponent(typeof(UIMainMenuOptionsElement))]
public class UIMainMenuToggle : MonoBehaviour
{
    [SerializeField]
    private UISprite handle;
    [SerializeField]
    private UISprite whiteBg;

    public bool isChecked;
    /// <summary>
    /// When true, clicks use the animation that ignores the time scale, so the switch still moves
    /// while Time.timeScale is 0.
    /// </summary>
    public bool realtime;

    private float initPosition = 15;

    void Start()
    {
        // For example, when checked the handle sits at x = 15 with the background fully opaque,
        // and when unchecked at x = -15 with it hidden.
        float dstX = isChecked ? initPosition : -initPosition;
        
        whiteBg.alpha = isChecked ? 1 : 0;
        handle.transform.localPosition = new Vector3(dstX, handle.transform.localPosition.y, handle.transform.localPosition.z);
    }

    void OnClick()
    {
        OnToggleChange();
    }

    private void OnToggleChange()
    {
        // The state flips before animating, so the animation and the sound pick reflect the new
        // value.
        isChecked = !isChecked;

        if (this.realtime)
            this.StartAnimationRealtime(false);
        else
            this.StartAnimation();
    }

    public void StartAnimation()
    {
        this.StartAnimation(true);
    }

    public void StartAnimation(bool playSFX)
    {
        if (playSFX)
        {
            string sfxName = isChecked ? "UI_MAINMENU_SETTING_ON" : "UI_MAINMENU_SETTING_OFF";
            Singleton<UIMainMenu>.Instance.PlaySoundEffect(sfxName);
        }

        float dstX  = isChecked ? initPosition : -initPosition;
        // The fade runs from 0 to 1 when turning on and from 1 to 0 when turning off. Each step
        // goes through OnUpdate, which sets whiteBg.alpha.
        float from = isChecked ? 0 : 1;
        float to = isChecked ? 1 : 0;

        // Both tweens last 0.1 seconds with the same easing, so the slide and the fade finish
        // together.
        iTween.MoveTo(handle.gameObject, iTween.Hash(
                        "x", dstX, "islocal", true,
                        "time", 0.1f,
                        "onComplete", "OnComplete", "onCompleteTarget", this.gameObject,
                        "easetype", iTween.EaseType.easeOutQuad));
        iTween.ValueTo(this.gameObject, iTween.Hash(
                        "from", from, "to", to, "time", 0.1f, 
                        "onUpdate", "OnUpdate", "easetype", iTween.EaseType.easeOutQuad));
    }

    public void StartAnimationRealtime(bool playSFX)
    {
        if (playSFX)
        {
            string sfxName = isChecked ? "UI_MAINMENU_SETTING_ON" : "UI_MAINMENU_SETTING_OFF";
            Singleton<UIMainMenu>.Instance.PlaySoundEffect(sfxName);
        }

        float dstX = isChecked ? initPosition : -initPosition;
        float from = isChecked ? 0 : 1;
        float to = isChecked ? 1 : 0;

        iTween.MoveTo(handle.gameObject, iTween.Hash(
                        "x", dstX,
                        "islocal", true,
                        "time", 0.1f,
                        "onComplete", "OnComplete",
                        "onCompleteTarget", this.gameObject,
                        "easetype", iTween.EaseType.easeOutQuad,
                        "ignoretimescale", true));
        // "ignoretimescale" is set on both tweens, so neither stalls when the game is paused.
        iTween.ValueTo(this.gameObject, iTween.Hash(
                        "from", from,
                        "to", to,
                        "time", 0.1f,
                        "onUpdate", "OnUpdate",
                        "easetype", iTween.EaseType.easeOutQuad,
                        "ignoretimescale", true));
    }

    private void OnUpdate(float val) 
    {
        whiteBg.alpha = val;
    }
}
