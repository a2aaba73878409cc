/*
 * Holds the fade settings chosen in the inspector and passes them unchanged to
 * ScreenColorFade.StartTotalFade each time TriggerFade is called.
 */
using UnityEngine;

/// <summary>
/// A scene-set fade of the whole screen, started by TriggerFade.
/// </summary>
public class ScreenFade : MonoBehaviour
{
    [SerializeField]
    private ScreenColorFade.Fade fade = ScreenColorFade.Fade.CLEAR_AFTER_FADE;
    [SerializeField]
    private ScreenColorFade.FadeType fadeType = ScreenColorFade.FadeType.STATIC;
    [SerializeField]
    private Color fromColor = Color.clear;
    [SerializeField]
    private Color toColor = Color.black;
    [SerializeField]
    private float duration = 1f;

    public void TriggerFade()
    {
        // Fields are read at call time, so edits made between triggers apply to the next fade.
        ScreenColorFade.StartTotalFade(fade, fromColor, toColor, duration, fadeType);
    }
}
