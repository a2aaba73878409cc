using UnityEngine;

/// <summary>
/// An asset wrapper so that TierSettings can reference a SettingsMap.
/// </summary>
public class QualitySettingsMapSO : ScriptableObject
{
    [SerializeField]
    private Quality.SettingsMap _settings = default;

    public Quality.SettingsMap Data => _settings;

    // Allows us to remote via the instance
    public bool Satisfied() => _settings.Satisfied();

    // Allows us to remote via the instance
    public void Apply() => _settings.Apply(true);
}
