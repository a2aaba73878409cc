/*
 * Sets a caption's text from a localization id when the object wakes. If the image option is on,
 * the language is Japanese and an image is assigned, it shows that image and hides the caption
 * instead.
 */
using UnityEngine;
using UnityEngine.UI;

public class CaptureStringToLocalize : MonoBehaviour
{
    [SerializeField]
    Text captionToLocalize;

    [LocId]
    [SerializeField]
    string locId;

    [SerializeField]
    bool useImageSubstitute = false;

    [SerializeField]
    Image japaneseImage;

    private void Awake()
    {
        bool useImage = false;
        if (useImageSubstitute)
        {
            LocalizationManager.Languages language = LocalizationManager.GetCurrentLanguage();
            if (language == LocalizationManager.Languages.Japanese)
            {
                useImage = japaneseImage != null;
            }
        }
    
        if (!useImage)
        {
            AssignLocalizedText();
        }
        else
        {
            japaneseImage.gameObject.SetActive(true);
            if (captionToLocalize != null)
                captionToLocalize.gameObject.SetActive(false);

        }

    }

    void AssignLocalizedText()
    {


        // Falls back to a Text on this same GameObject when no caption was assigned in the
        // inspector.
        if (captionToLocalize == null)
            captionToLocalize = GetComponent<Text>();

        captionToLocalize.text = HardcodedLocalizedTextManager.getLocalizedString(locId);

    }



}
