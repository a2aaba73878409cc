/// <summary>
/// A save slot's difficulty, easiest first. DifficultySetting uses the same numeric values, so the
/// two are cast into each other.
/// </summary>
public enum Difficulty
{
    Easy,
    Normal,
    Hard,
    Survival
}
