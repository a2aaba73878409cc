using UnityEngine;

/// <summary>
/// Art that belongs to a scene but sits outside its root: it registers with its scene root, which
/// keeps its lightmaps in step and destroys it with the scene.
/// </summary>
public class DynamicArt : MonoBehaviour
{
    [SerializeField]
    private SceneRoot sceneRoot;

    private void Awake()
    {
        if (sceneRoot == null)
        {
            sceneRoot = GetComponentInParent<SceneRoot>();
        }
        if (sceneRoot != null)
        {
            sceneRoot.RegisterDynamicArt(this);
        }
    }
}
