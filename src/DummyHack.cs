/*
 * Shows a label, lower text and icons, and does nothing else. A non-empty loc ID takes precedence
 * over the plain label, the lower text is empty unless its own loc ID is set, and both icons
 * default to none unless icons are overridden.
 */
using UnityEngine;

/// <summary>
/// Just a placeholder hack. Can show a different icon and label, but is otherwise inert
/// </summary>
public class DummyHack : BioHack
{
    [SerializeField]
    private string labelName = "Hack";

    [SerializeField]
    private string locID = string.Empty;

    [SerializeField]
    private string locIDLower = string.Empty;

    public string LabelName
    {
        get
        {
            // Localizes again on every read, while hackName is set once in InitCustom.
            if(string.IsNullOrEmpty(locID))
            {
                return labelName;
            }

            return HardcodedLocalizedTextManager.getLocalizedString(locID);
        }
    }

    protected override void InitCustom()
    {
        hackType = hackTypes.Dummy;

        if(string.IsNullOrEmpty(locID))
        {
            hackName = labelName;
        }
        else
        {
            hackName = HardcodedLocalizedTextManager.getLocalizedString(locID);
        }

        if(string.IsNullOrEmpty(locIDLower))
        {
            hackLowerText = string.Empty;
        }
        else
        {
            hackLowerText = HardcodedLocalizedTextManager.getLocalizedString(locIDLower);
        }

        if(overrideIcons == false)
        {
            unlockedIcon = UIHackWidget.HackIcon.none;
            lockedIcon = UIHackWidget.HackIcon.none;
        }
    }
}
