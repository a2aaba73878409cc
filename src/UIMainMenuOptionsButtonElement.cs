using UnityEngine;

/// <summary>
/// A row of the options menu with a button that opens another screen; it holds no value.
/// </summary>
public class UIMainMenuOptionsButtonElement : UIMainMenuOptionsElement
{
    /// <summary>
    /// The script on the button that acts on its click.
    /// </summary>
    public MonoBehaviour button;

    [SerializeField]
    private UILabel buttonLabel = null;

    public void InitializeText(string text, string buttonText)
    {
        InitializeText(text);
        if (buttonLabel != null)
        {
            buttonLabel.text = buttonText;
        }
    }

    protected override bool HasChanges()
    {
        return false;
    }

    public override void SaveOutOptions()
    {
    }
}
