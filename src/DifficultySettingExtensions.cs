/// <summary>
/// Tells whether a setting's bit is in a mask; Survival, with value 3, tests bit 8.
/// </summary>
public static class DifficultySettingExtensions
{
    public static bool GetIsOnMask(this DifficultySetting setting, DifficultyMask mask)
    {
        return ((1 << (int)setting) & (int)mask) != 0;
    }
}
