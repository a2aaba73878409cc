using UnityEngine;

/// <summary>
/// Tells scripts whether their state comes from a saved world: while saved world state is being
/// loaded, a starting object skips its first-time setup and gets its state in OnDeserialized.
/// </summary>
public static class SerializationHelper
{
    public static bool IsDeserialized(GameObject gameObject)
    {
        return LevelSerializer.IsDeserializing || WorldStateSaveData.LoadWaitingOrInProgress;
    }
}
