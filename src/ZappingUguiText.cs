using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The zapping text effect on a uGUI text: it spells out the text the Text holds when shown.
/// </summary>
[RequireComponent(typeof(Text))]
public class ZappingUguiText : ZappingTextBase
{
    private Text uiText;

    private Text UiText
    {
        get
        {
            if (uiText == null)
            {
                uiText = GetComponent<Text>();
            }
            return uiText;
        }
    }

    protected override string GetTextToShow()
    {
        return UiText.text;
    }

    protected override void SetDisplayedText(string text)
    {
        UiText.text = text;
    }
}
