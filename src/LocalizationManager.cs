/*
 * Maps a Languages value to and from Unity system languages, Steamworks language strings,
 * three-letter codes, .NET cultures and localized file paths, and keeps track of the active
 * language. The active language sits in a static field that is filled from the system language on
 * first read and replaced by SetCurrentLanguage. An override flag and an override language are
 * stored separately in PlayerPrefs. Both setters call HardcodedLocalizedTextManager.TriggerReload
 * after a change.
 */
using System.Globalization;
using System.IO;
using UnityEngine;
using System;

public static class LocalizationManager
{
    /** Null until the language is first resolved or explicitly set. */
    private static Languages? _currentLanguage = null;

    /// <summary>
    /// Persisted in PlayerPrefs as 1 or 0, and reads as false when the key was never written.
    /// </summary>
    public static bool IsOverridingLanguage
    {
        get { return PlayerPrefs.GetInt("IS_OVERRIDING_LANGUAGE", 0) == 1; }
        set { PlayerPrefs.SetInt("IS_OVERRIDING_LANGUAGE", value ? 1 : 0); }
    }

    public static Languages OverridingLanguage
    {
        // Falls back to the name "English" when nothing is stored; Enum.Parse throws if the stored
        // string is not a member name.
        get { return (Languages)Enum.Parse(typeof(Languages), PlayerPrefs.GetString("OVERRIDING_LANGUAGE", Languages.English.ToString())); }
        private set { PlayerPrefs.SetString("OVERRIDING_LANGUAGE", value.ToString()); }
    }

    /// <summary>
    /// Returns the ISO 639-2/T designation for a language.
    /// https://en.wikipedia.org/wiki/List_of_ISO_639-2_codes
    /// </summary>
    public static string GetLanguagesISODesignation(Languages languages)
    {
        return ((Languages)languages) switch
        {
            Languages.French => "fra",
            Languages.Spanish => "spa",
            Languages.German => "deu",
            Languages.Russian => "rus",
            Languages.Portuguese => "por",
            Languages.Asterisk => nameof(Languages.Asterisk),
            Languages.Korean => "kab",
            Languages.Japanese => "jpn",
            Languages.Mandarin => "cmn",
            _ => "eng",
        };
    }

    public static Languages GetCurrentSystemLanguage()
    {
        return GetLanguage(Application.systemLanguage);
    }

    public static Languages GetLanguage(SystemLanguage language)
    {
        // Only five system languages are recognized; all others, including Korean, Japanese and
        // Chinese, resolve to English.
        switch (language)
        {
            case SystemLanguage.Portuguese:
                return Languages.Portuguese;
            case SystemLanguage.Russian:
                return Languages.Russian;
            case SystemLanguage.French:
                return Languages.French;
            case SystemLanguage.Spanish:
                return Languages.Spanish;
            case SystemLanguage.German:
                return Languages.German;
            default:
                return Languages.English;
        }
    }

    public static Languages GetLanguageFromSteamString(string steamworksLanguageId)
    {
        // Matching is exact and case-sensitive, so "French" or an unknown id gives English.
        switch (steamworksLanguageId)
        {
            case "french":
                return Languages.French;
            case "spanish":
                return Languages.Spanish;
            case "german":
                return Languages.German;
            case "russian":
                return Languages.Russian;
            case "portuguese":
            case "brazilian": // we use "brazilian" for portuguese too
                return Languages.Portuguese;
        }
        return Languages.English;
    }

    public static Languages GetCurrentLanguage()
    {
        // The language is resolved only once: the first call stores the system language, and later
        // calls return that stored value until SetCurrentLanguage replaces it; the PlayerPrefs
        // override is not consulted here.
        return (Languages)(_currentLanguage ?? (_currentLanguage = GetDefault()));
    }

    private static Languages GetDefault()
    {
        return GetCurrentSystemLanguage();
    }

    public static void SetCurrentLanguage(Languages lang)
    {
        _currentLanguage = lang;
        HardcodedLocalizedTextManager.TriggerReload();
    }

    public static void SetOverridingLanguage(Languages lang)
    {
        // When lang equals the active language, nothing is written and no reload happens.
        // Otherwise only the PlayerPrefs override is set, and _currentLanguage keeps its value.
        if (GetCurrentLanguage() != lang)
        {
            IsOverridingLanguage = true;
            OverridingLanguage = lang;

            HardcodedLocalizedTextManager.TriggerReload();
        }
    }

    public static string GetLocalizedVersionOfFileDirectory(string currentFileDirectory)
    {
        return GetLocalizedVersionOfFileDirectory(currentFileDirectory, GetCurrentLanguage());
    }

    public static string GetLocalizedVersionOfFileDirectory(string currentFileDirectory, Languages language)
    {
        // English files are the base files, so their path is returned unchanged.
        if (language == Languages.English)
        {
            return currentFileDirectory;
        }
        string path = Path.GetDirectoryName(currentFileDirectory);

        string file = Path.GetFileName(currentFileDirectory);

        string filename = Path.GetFileNameWithoutExtension(currentFileDirectory);
        // Puts the file in a folder named after the file plus "_Loc", with the language code as a
        // prefix: "Data/intro.txt" in French becomes "Data/intro_Loc/fra_intro.txt".
        string localizedFileDirectory = path + "/" + filename + "_Loc" + "/" + GetLanguagesISODesignation(language) + "_" + file;
        return localizedFileDirectory;
    }

    /// <summary>
    /// Enum defining the different languages available
    /// </summary>
    public enum Languages
    {
        English = 0,
        French = 1,
        Spanish = 2,
        German = 3,
        /// <summary>
        /// No member has the value 4, so a stored or cast 4 is not a named language.
        /// </summary>
        Russian = 5,
        Portuguese = 6,
        [Hidden] Asterisk = 7,
        /// <summary>
        /// Korean, Japanese and Mandarin take 8, 9 and 10 by implicit numbering after Asterisk = 7;
        /// inserting a member above them would shift these values.
        /// </summary>
        [Hidden] Korean,
        [Hidden] Japanese,
        [Hidden] Mandarin
    }

    public static CultureInfo GetCultureInfo(LocalizationManager.Languages language)
    {
        switch (language)
        {
            case LocalizationManager.Languages.English: return CultureInfo.GetCultureInfo("en-US");
            case LocalizationManager.Languages.French: return CultureInfo.GetCultureInfo("fr-FR");
            case LocalizationManager.Languages.German: return CultureInfo.GetCultureInfo("de-DE");
            case LocalizationManager.Languages.Japanese: return CultureInfo.GetCultureInfo("ja-JP");
            case LocalizationManager.Languages.Korean: return CultureInfo.GetCultureInfo("ko-KR");
            case LocalizationManager.Languages.Portuguese: return CultureInfo.GetCultureInfo("pt-BR");
            case LocalizationManager.Languages.Russian: return CultureInfo.GetCultureInfo("ru-RU");
            case LocalizationManager.Languages.Spanish: return CultureInfo.GetCultureInfo("es-ES");
        }
        // Asterisk, Mandarin and any unnamed value fall through to InvariantCulture.
        return CultureInfo.InvariantCulture;
    }

    public static CultureInfo GetCurrentCultureInfo()
    {
        // Uses the cached active language, so the culture follows SetCurrentLanguage rather than
        // the stored override.
        return GetCultureInfo(GetCurrentLanguage());
    }
}
