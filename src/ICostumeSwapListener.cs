/// <summary>
/// A part of a character that has to refresh itself once the character's costume has changed.
/// </summary>
public interface ICostumeSwapListener
{
    void OnCostumeSwapped();
}
