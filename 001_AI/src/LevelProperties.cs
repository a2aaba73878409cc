using UnityEngine;

/// <summary>
/// Settings of the level loaded, such as whether OMNI is corrupt in it.
/// </summary>
public class LevelProperties : MonoBehaviour
{
    private static LevelProperties instance = null;

    [SerializeField]
    private bool isOMNICorrupt = false;

    public static LevelProperties Instance
    {
        get { return instance; }
    }

    public bool IsOMNICorrupt
    {
        get { return isOMNICorrupt; }
    }

    void Awake()
    {
        instance = this;
    }

    void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }
}
