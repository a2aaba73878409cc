/// <summary>
/// A main-menu label with the zapping text effect.
/// </summary>
public class UIMainMenuZappingText : ZappingText
{
    /// <summary>
    /// Sets the text to show; with startZapping it zaps in at once, otherwise on the next effect.
    /// </summary>
    public void SetMainText(string text, bool startZapping = false)
    {
        mainText = text;
        if (startZapping)
        {
            StartZappingEffect();
        }
    }

    public void StartZappingEffect()
    {
        Show();
    }
}
