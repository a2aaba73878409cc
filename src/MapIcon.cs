using UnityEngine;

/// <summary>
/// Marks the root of the visual that stands for something of the level on the map.
/// </summary>
public class MapIcon : MonoBehaviour
{
}
