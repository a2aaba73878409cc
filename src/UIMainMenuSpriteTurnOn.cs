using UnityEngine;

/// <summary>
/// A main-menu sprite that turns on with a short flicker when shown.
/// </summary>
[RequireComponent(typeof(UIWidget))]
public class UIMainMenuSpriteTurnOn : MonoBehaviour
{
    [SerializeField]
    private float duration = 0.2f;

    public void Show()
    {
        gameObject.SetActive(true);
        TweenAlpha.Begin(gameObject, 0f, 0f);
        TweenAlpha.Begin(gameObject, duration, 1f);
    }
}
