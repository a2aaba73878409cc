/*
 * Holds per-language size and spacing adjustments for a label. LocalizedFontManager reads them
 * only after it has assigned an override font to that label. Each entry's flags decide whether its
 * size or spacing values are used at all.
 */
using System;
using UnityEngine;

public class LocalizedFontSettings : MonoBehaviour
{
    [SerializeField] private LocalizedFontSettingEntry[] _overrides;

    /// <summary>
    /// Linear search that returns the first matching entry, so duplicates after it never apply;
    /// returns null if none match.
    /// </summary>
    public LocalizedFontSettingEntry GetOverrideForLanguage( LocalizationManager.Languages language )
    {
        foreach ( LocalizedFontSettingEntry entry in _overrides )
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
public class LocalizedFontSettingEntry
{
    [SerializeField] private LocalizationManager.Languages _language;
    [SerializeField] private bool _overrideSize = false;
    [SerializeField] private bool _overrideSpacing = false;
    /// <summary>
    /// Used only when the size flag is set; otherwise the label keeps its computed size.
    /// </summary>
    [SerializeField] private int _newSize = 10;
    [SerializeField] private Vector2 _newSpacing = Vector2.zero;

    public LocalizationManager.Languages Language
    {
        get { return _language; }
    }

    public bool OverrideSize
    {
        get { return _overrideSize; }
    }

    public int NewSize
    {
        get { return _newSize; }
    }

    public bool OverrideSpacing
    {
        get { return _overrideSpacing; }
    }

    public Vector2 NewSpacing
    {
        get { return _newSpacing; }
    }
}
