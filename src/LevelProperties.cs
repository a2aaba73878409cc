using UnityEngine;

/// <summary>
/// Settings of the level loaded, such as whether OMNI is corrupt in it.
/// </summary>
public class LevelProperties : Singleton<LevelProperties>
{
    [SerializeField]
    private bool isOMNICorrupt = false;

    public bool IsOMNICorrupt
    {
        get { return isOMNICorrupt; }
    }
}
