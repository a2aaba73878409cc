using UnityEngine;

/// <summary>
/// The printer puzzle's choices so far, kept by the ProgressionMgr across rooms.
/// </summary>
public class BlueprintConfig : MonoBehaviour
{
    public bool BlueprintSelected { get; set; }
    public bool MaterialsSelected { get; set; }
    public bool TemperatureSelected { get; set; }
    public bool Printed { get; set; }
}
