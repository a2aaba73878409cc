/// <summary>
/// The live difficulty option, with the same numeric values as Difficulty.
/// </summary>
public enum DifficultySetting
{
    Easy,
    Normal,
    Hard,
    Survival
}
