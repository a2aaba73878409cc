/*
 * Instantiates a prefab when started and destroys that instance when stopped or when this
 * component is destroyed. The prefab comes from the direct reference if it is set, otherwise from
 * Resources by path, and the copy is parented and placed in local space. Stopping can also ask
 * Unity to unload unused assets right after the destroy.
 */
using UnityEngine;

public class PrefabLoadUnloadEvent : DynamicEvent {
    [SerializeField, HideInInspector]
    private string _prefabPath;

    [SerializeField]
    private Transform _parent;

    [Tooltip("Local position from parent. (World position if parent is null.)")]
    [SerializeField]
    private Vector3 _position;

    [Tooltip("Local rotation from parent. (World rotation if parent is null.)")]
    [SerializeField]
    private Vector3 _eulerAngles;

    [SerializeField]
    private bool _callUnloadUnusedResourcesImmediatelyWhenDone;

    [Header("Use either the direct reference, or the path-based option, not both!")]
    [Tooltip("You can use this to load prefabs that are not in the Resources directory.  This takes priority over the Resources path-based options if both are set.")]
    [SerializeField]
    private GameObject _prefabDirectReference;

    GameObject _instance;

    public string PrefabPath {
        get {
            return _prefabPath;
        }
    }

    private void OnDestroy() {
        StopEvent();
    }

    public override void StartEvent() {
        GameObject go = _prefabDirectReference;
        // The direct reference wins; the Resources path is read only when the reference is unset.
        if (go == null) {
            go = Resources.Load(_prefabPath) as GameObject;
        }

        if (go != null) {
            // Each start overwrites _instance, so only the latest copy is tracked and destroyed by
            // StopEvent.
            _instance = GameObject.Instantiate(go) as GameObject;

            Transform instanceTransform = _instance.transform;
            // The parent is set before the local position and rotation, so those values are
            // relative to _parent, or world values when _parent is null.
            instanceTransform.parent = _parent;
            instanceTransform.localPosition = _position;
            instanceTransform.localRotation = Quaternion.Euler(_eulerAngles);
        }
    }

    public override void StopEvent() {
        if (_instance != null) {
            GameObject.Destroy(_instance);

            if (_callUnloadUnusedResourcesImmediatelyWhenDone) {
                Resources.UnloadUnusedAssets();
            }
        }

        // Cleared even when nothing was live, so a second stop does nothing.
        _instance = null;
    }
}
