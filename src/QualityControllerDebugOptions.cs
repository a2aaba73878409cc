/*
 * Asset that holds one serialized debug flag, exposed through a read-write property.
 */
using UnityEngine;

public class QualityControllerDebugOptions : ScriptableObject
{
    [SerializeField] private bool _testInArtScenes;

    public bool TestInArtScenes
    {
        get { return _testInArtScenes; }
        set { _testInArtScenes = value; }
    }
}
