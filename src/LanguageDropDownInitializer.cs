using System;
using System.Collections.Generic;

/// <summary>
/// Fills the options' language list with the languages offered, the one in use chosen; the one
/// chosen when the options save becomes the game's language.
/// </summary>
public static class LanguageDropDownInitializer
{
    public static void Initialize(UIMainMenuOptionsDropDownElement dropDown)
    {
        List<LocalizationManager.Languages> languages = new List<LocalizationManager.Languages>();
        foreach (LocalizationManager.Languages language in Enum.GetValues(typeof(LocalizationManager.Languages)))
        {
            if (typeof(LocalizationManager.Languages).GetField(language.ToString()).GetCustomAttributes(typeof(HiddenAttribute), false).Length == 0)
            {
                languages.Add(language);
            }
        }

        string[] names = languages.ConvertAll(language => language.ToString()).ToArray();
        int selected = languages.IndexOf(LocalizationManager.GetCurrentLanguage());
        dropDown.InitializeValue(names, selected, index => LocalizationManager.SetOverridingLanguage(languages[index]));
    }
}
