using System;
using UnityEngine;

/// <summary>
/// The button that skips to the next block of a cinematic. It shows during cinematics while a skip
/// is allowed, and a click asks for the skip.
/// </summary>
public class UINetworkSkipButton : MonoBehaviour
{
    public event Action SkipToNextCineBlock;
    public event Func<bool> CanSkip;

    [SerializeField]
    private GameObject buttonRoot = null;

    private bool onCinematicMode;

    public void OnCinematicModeChange(bool isOnCinematicMode)
    {
        onCinematicMode = isOnCinematicMode;
        Refresh();
    }

    void Update()
    {
        Refresh();
    }

    void OnClick()
    {
        if (IsSkipAllowed() && SkipToNextCineBlock != null)
        {
            SkipToNextCineBlock();
        }
    }

    private bool IsSkipAllowed()
    {
        return onCinematicMode && CanSkip != null && CanSkip();
    }

    private void Refresh()
    {
        if (buttonRoot != null)
        {
            buttonRoot.SetActive(IsSkipAllowed());
        }
    }
}
