using UnityEngine;

/// <summary>
/// The zapping text effect on an NGUI label.
/// </summary>
[RequireComponent(typeof(UILabel))]
public class ZappingText : ZappingTextBase
{
    private UILabel label;

    protected override void SetDisplayedText(string text)
    {
        if (label == null)
        {
            label = GetComponent<UILabel>();
        }
        label.text = text;
    }
}
