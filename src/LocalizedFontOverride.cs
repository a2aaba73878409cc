/*
 * Lets a label carry per-language font replacements set in the Inspector. LocalizedFontManager
 * asks GetOverrideForLanguage for the matching entry and, if its font loads from Resources/Font,
 * uses it scaled by ScaleFactor.
 */
using System;
using UnityEngine;

public class LocalizedFontOverride : MonoBehaviour
{
    [SerializeField] private LocalizedCustomFont[] _overrides;

    /// <summary>
    /// Returns the first entry for the language, so later duplicates are ignored; returns null when
    /// none match.
    /// </summary>
    public LocalizedCustomFont GetOverrideForLanguage(LocalizationManager.Languages language)
    {
        foreach ( var entry in _overrides )
        {
            if ( entry.Language == language )
            {
                return entry;
            }
        }

        return null;
    }
}

[Serializable]
public class LocalizedCustomFont
{
    [SerializeField] private LocalizationManager.Languages _language;
    [SerializeField, Tooltip("Filename for font located in Resources/Font")]
    private string _overrideFont = string.Empty;
    [SerializeField] private float _scaleFactor = 0.7f;

    public LocalizationManager.Languages Language
    {
        get { return _language; }
    }

    public string OverrideFont
    {
        get { return _overrideFont; }
    }

    public float ScaleFactor
    {
        get { return _scaleFactor; }
    }
}
