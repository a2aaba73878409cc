using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The zapping text effect on a uGUI text. Its main text is the text it holds when it first shows.
/// </summary>
[RequireComponent(typeof(Text))]
public class ZappingUguiText : ZappingTextBase
{
    private Text uiText;

    private void Awake()
    {
        uiText = GetComponent<Text>();
        if (string.IsNullOrEmpty(mainText))
        {
            mainText = uiText.text;
        }
    }

    protected override void SetDisplayedText(string text)
    {
        if (uiText == null)
        {
            uiText = GetComponent<Text>();
        }
        uiText.text = text;
    }
}
