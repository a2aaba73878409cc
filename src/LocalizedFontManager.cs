/*
 * Swaps a UILabel's font, size and spacing for a language at run time.
 * AttemptSetFontParamsOnLabelForLanguage starts from a shared per-language font loaded once from
 * Resources. A LocalizedFontOverride on the label can then replace that font with its own font and
 * scale. A LocalizedFontSettings on the label can then adjust size and spacing, and the size is
 * written last. A lazily created singleton holds the cached font.
 */
using UnityEngine;

public class LocalizedFontManager
{
    private const string FONT_PARENT_DIRECTORY = "Font/";
    private const string JAPANESE_OVERRIDE_FONT = "RgPNOW-GB-83pv-RKSJ-H";
    /// <summary>
    /// Multiplier applied to the label's size for Japanese. For example, size 30 becomes
    /// RoundToInt(21.0) = 21.
    /// </summary>
    private const float JAPANESE_OVERRIDE_FONT_SCALE = 0.7f;

    private Font _cachedDynamicFont;
    private bool _triedToLoadDynamicFontFromResources;

    private LocalizedFontManager()
    {
        _cachedDynamicFont = null;
        _triedToLoadDynamicFontFromResources = false;
    }

    #region Unity Font Override methods

    /// <summary>
    /// Does nothing outside play mode or when the label opts out. The Japanese scale checks the
    /// current language from LocalizationManager, not the language argument. A per-label font sets
    /// the size to label.fontSize times its own ScaleFactor, computed from the original size, so it
    /// replaces the Japanese scale rather than stacking on it. Settings size and spacing apply only
    /// when some override font was found. The size is written at the end in every case, even when
    /// the font does not change.
    /// </summary>
    public void AttemptSetFontParamsOnLabelForLanguage( UILabel label, LocalizationManager.Languages language )
    {
        if ( !Application.isPlaying ) return;

		if ( !label.AllowFontOverride ) return;

        var desiredFontSize = label.fontSize;
        if ( LocalizationManager.GetCurrentLanguage() == LocalizationManager.Languages.Japanese && label.AllowAutoFontSizeChangeForAsianFont )
        {
            desiredFontSize = Mathf.RoundToInt( label.fontSize * JAPANESE_OVERRIDE_FONT_SCALE );
        }

        var overrideFont = GetOverrideDynamicFontForLanguage( language );
        var fontOverrideComponent = label.GetComponent<LocalizedFontOverride>();
        if ( fontOverrideComponent != null ) // this UILabel has a custom font override
        {
            var languageOverride = fontOverrideComponent.GetOverrideForLanguage( language );
            if (languageOverride != null && !string.IsNullOrEmpty(languageOverride.OverrideFont)) // if this UILabel-having gameObject has a override font specified for this language
            {
                var perLabelOverrideFont = Resources.Load<Font>(FONT_PARENT_DIRECTORY + languageOverride.OverrideFont);
                if (perLabelOverrideFont != null) // if we can find the font to override to
                {
                    overrideFont = perLabelOverrideFont;
                    // Reached only if the per-label font actually loaded; a missing resource keeps
                    // the shared font and the earlier size.
                    desiredFontSize = Mathf.RoundToInt(label.fontSize * languageOverride.ScaleFactor);
                }
            }
        }
        if (overrideFont != null) // alright let's assign the font override then
        {
            label.trueTypeFont = overrideFont;

            LocalizedFontSettings fontSettings = label.GetComponent<LocalizedFontSettings>();
            if ( fontSettings != null )
            {
                LocalizedFontSettingEntry entry = fontSettings.GetOverrideForLanguage( language );
                if ( entry != null )
                {
                    if ( entry.OverrideSize )
                        desiredFontSize = entry.NewSize;

                    if ( entry.OverrideSpacing )
                    {
                        // Spacing values are rounded, for example (1.6, -0.4) becomes 2 and 0.
                        label.spacingX = Mathf.RoundToInt( entry.NewSpacing.x );
                        label.spacingY = Mathf.RoundToInt( entry.NewSpacing.y );
                    }
                }
            }
        }

        label.fontSize = desiredFontSize;
    }

    private Font GetOverrideDynamicFontForLanguage( LocalizationManager.Languages language )
    {
        // Languages without an override font get null. The override font is loaded only once,
        // and a failed load is not retried.
        var path = GetPathForFont( language );
        if ( string.IsNullOrEmpty( path ) ) return null;
        // The cache is one slot, not keyed by language. If a second language ever gets a filename,
        // it would receive whichever font loaded first.
        if ( _cachedDynamicFont == null && !_triedToLoadDynamicFontFromResources )
        {
            _cachedDynamicFont = Resources.Load<Font>( path );
            _triedToLoadDynamicFontFromResources = true;
        }

        return _cachedDynamicFont;
    }

    private string GetPathForFont( LocalizationManager.Languages language )
    {
        var fontFilename = GetFilenameForLanguageOverrideDynamicFont( language );
        // Builds a path relative to a Resources folder with no file extension, as Resources.Load
        // expects; returns null for languages without an override font.
        return fontFilename != null ? FONT_PARENT_DIRECTORY + fontFilename : null;
    }

    #endregion

    #region Dynamic overwrite methods

    private static string GetFilenameForLanguageOverrideDynamicFont(LocalizationManager.Languages language)
    {
        switch ( language )
        {
            case LocalizationManager.Languages.Japanese:
                return JAPANESE_OVERRIDE_FONT;
            default:
                return null;
        }
    }

    #endregion

    #region Singleton methods

    /// <summary>
    /// Created on first access to Instance; the private constructor stops any other code from
    /// creating a second manager.
    /// </summary>
    private static LocalizedFontManager _instance = null;

    public static LocalizedFontManager Instance
    {
        get
        {
            if ( _instance == null )
            {
                _instance = new LocalizedFontManager();
            }
            return _instance;
        }
    }

    #endregion
}
