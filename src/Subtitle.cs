/*
 * Holds one subtitle line and its display data, with defaults set in the constructor, in a form
 * XmlSerializer can read and write.
 */
using System.Xml.Serialization;

/// <summary>
/// Display Subtitle class
/// </summary>
/// 
public class Subtitle
{
    #region Variables

    public const int DEFAULT_ID = -1;

    public bool UseDefaultCharacterName { get; set; }
    public string CharacterName { get; set; }
    public string Text { get; set; }
    public float TimeDisplayed { get; set; }

    /// <summary>
    /// The enum is excluded from XML and saved through AudioLanguageInt, so the file stores the
    /// numeric language value.
    /// </summary>
    [XmlIgnore] 
    public LocalizationManager.Languages AudioLanguage
    {
        get
        {
            return (LocalizationManager.Languages)AudioLanguageInt;
        }
        set
        {
            AudioLanguageInt = (int)value;
        }
    }

    public int AudioLanguageInt { get; set; }

    public int ID { get; set; }

    #endregion

    #region Constructors

    public Subtitle()
    {
        UseDefaultCharacterName = true;
        CharacterName = "Hope";
        Text = string.Empty;
        TimeDisplayed = 1.0f;
        AudioLanguage = LocalizationManager.Languages.English;
        // A new subtitle starts with ID set to DEFAULT_ID (-1).
        ID = DEFAULT_ID;
    }

    #endregion
}
