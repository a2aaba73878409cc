using System;

/// <summary>
/// One bit per DifficultySetting, bit n for the setting with value n.
/// </summary>
[Flags]
public enum DifficultyMask
{
    EASY = 1 << (int)DifficultySetting.Easy,
    Survival = 1 << (int)DifficultySetting.Survival
}
