using UnityEngine;

/// <summary>
/// A colour kept as an asset, so several styles can share it.
/// </summary>
public class ColorSO : ScriptableObject
{
    [SerializeField]
    private Color data = Color.white;

    public Color Data
    {
        get { return data; }
    }
}
