using System;
using UnityEngine;

/// <summary>
/// A text that appears letter by letter, each new letter preceded by a few flickering random
/// glyphs, until the main text stands. Runs on unscaled time, so it also plays in paused menus.
/// </summary>
public abstract class ZappingTextBase : MonoBehaviour
{
    private const string Glyphs = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789#$%&*+=<>/";

    public string mainText = string.Empty;

    [SerializeField]
    private float charactersPerSecond = 60f;
    [SerializeField]
    private int zappingCharacters = 3;

    private bool isZapping;
    private float elapsed;
    private Action onComplete;

    public string MainText
    {
        get { return mainText; }
        set { mainText = value; }
    }

    public bool IsZapping
    {
        get { return isZapping; }
    }

    protected abstract void SetDisplayedText(string text);

    /// <summary>
    /// The text the effect spells out.
    /// </summary>
    protected virtual string GetTextToShow()
    {
        return mainText;
    }

    public void Show()
    {
        Show(null);
    }

    /// <summary>
    /// Starts the effect over; onComplete runs once the whole main text shows.
    /// </summary>
    public void Show(Action onComplete)
    {
        mainText = GetTextToShow();
        this.onComplete = onComplete;
        elapsed = 0f;
        isZapping = true;
        SetDisplayedText(string.Empty);
    }

    protected virtual void Update()
    {
        if (!isZapping)
        {
            return;
        }

        string text = mainText ?? string.Empty;
        elapsed += Time.unscaledDeltaTime;
        int revealed = Mathf.FloorToInt(elapsed * charactersPerSecond);

        if (revealed >= text.Length)
        {
            isZapping = false;
            SetDisplayedText(text);
            Action callback = onComplete;
            onComplete = null;
            if (callback != null)
            {
                callback();
            }
            return;
        }

        int zapping = Mathf.Min(zappingCharacters, text.Length - revealed);
        char[] glyphs = new char[zapping];
        for (int i = 0; i < zapping; ++i)
        {
            glyphs[i] = char.IsWhiteSpace(text[revealed + i]) ? text[revealed + i] : Glyphs[UnityEngine.Random.Range(0, Glyphs.Length)];
        }
        SetDisplayedText(text.Substring(0, revealed) + new string(glyphs));
    }
}
