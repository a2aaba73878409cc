using UnityEngine;

/// <summary>
/// One pyramid of the hacker level animation: lit for a level reached, dim otherwise. It fades in
/// and out with the animation and flashes when its level is reached.
/// </summary>
[RequireComponent(typeof(UISprite))]
public class UINetworkPyramid : MonoBehaviour
{
    private const string SPRITE_ON = "pyramid_on";
    private const string SPRITE_OFF = "pyramid_off";

    public float during = 1f;

    public void SetInit(bool lit)
    {
        GetComponent<UISprite>().spriteName = lit ? SPRITE_ON : SPRITE_OFF;
    }

    public void TurnOn()
    {
        TweenAlpha.Begin(gameObject, 0f, 0f);
        TweenAlpha.Begin(gameObject, during, 1f);
    }

    /// <summary>
    /// Lights up with a short punch of scale.
    /// </summary>
    public void LvlUp()
    {
        SetInit(true);
        transform.localScale = Vector3.one * 1.3f;
        iTween.ScaleTo(gameObject, iTween.Hash(
            "scale", Vector3.one,
            "time", during,
            "easetype", iTween.EaseType.easeOutExpo
            ));
    }

    public void TurnOff()
    {
        TweenAlpha.Begin(gameObject, during, 0f);
    }
}
