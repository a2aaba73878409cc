/*
 * Serializable description of one scene in a chapter. It holds the scene asset and its cached
 * name, load and occlusion-bake flags, optional progression restrictions, an optional temporary
 * navigation asset and a preload transformation. Load combines the stored flag with
 * ShouldBeLoaded, which checks the restrictions against cached save data when present and
 * otherwise against the Player-tagged object's components.
 */
using UnityEngine;

using System;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

[Serializable]
public class Scene
{
    [SerializeField]
    private bool loadForOcclusionBake = false;

    [SerializeField]
    private Object _scene = default;

    /// <summary>
    /// SetScene updates this together with _scene, and it is null when the scene is null.
    /// </summary>
    [SerializeField]
    private string _sceneName = default;

    [SerializeField]
    private bool load = true;

    [SerializeField]
    private ProgressionRestrictions _progressionRestrictions;

    [SerializeField]
    private Object optTempNav = default;

    [SerializeField]
    private string optTempNavName = default;

    [SerializeField]
    private TransformationProperties preloadTransformation = default;

    [SerializeField]
    private bool onlyIncludeInBinary = default;

    [Serializable]
    public class TransformationProperties
    {
        [SerializeField]
        private Vector3 pivotPoint = default;

        [SerializeField]
        private Vector3 rotationAxis = Vector3.up;

        [SerializeField]
        private float angleDegrees = default;

        [SerializeField]
        private Vector3 offset = default;



        public Vector3 PivotPoint => pivotPoint;

        public Vector3 RotationAxis => rotationAxis;

        public float AngleDegrees => angleDegrees;

        public Vector3 Offset => offset;

        /// <summary>
        /// Does nothing for a null transform, or when the angle is within 0.1 degrees of zero and
        /// the offset is within 0.01 of zero. Otherwise it rotates about the pivot first and then
        /// translates. Translate defaults to local space, so the offset follows the new rotation.
        /// </summary>
        public void ApplyToTransform(Transform t)
        {
            if (t != null && (!MathAux.Approx(angleDegrees, 0f, 0.1f) || !MathAux.Approx(offset, Vector3.zero, 0.01f)))
            {
                t.RotateAround(pivotPoint, rotationAxis, angleDegrees);
                t.Translate(offset);
            }
        }
    }

    public Scene(Object scene)
    {
        SetScene(scene);
    }

    public bool Load
    {
        // A scene whose flag is set is still skipped when its progression restrictions are unmet.
        get { return load && ShouldBeLoaded(); }
        set { load = value; }
    }

    public bool LoadForOcclusionBake
    {
        get { return loadForOcclusionBake; }
        set { loadForOcclusionBake = value; }
    }

    public ProgressionRestrictions ProgressionRestrictions => _progressionRestrictions;

    public Object GetScene()
    {
        return _scene;
    }

    public string GetSceneName()
    {
        return _sceneName;
    }

    public void SetScene(Object scene)
    {
        _scene = scene;
        _sceneName = (scene != null) ? scene.name : null;
    }

    public Object OptTempNav
    {
        get { return optTempNav; }
        // Mirrors SetScene by caching the asset's name next to the reference.
        set
        {
            optTempNav = value;
            optTempNavName = (value != null) ? value.name : null;
        }
    }

    public string OptTempNavName => optTempNavName;

    public TransformationProperties PreloadTransformation => preloadTransformation;

    public bool InlcudeInAssetBundles => !onlyIncludeInBinary;

    /// <summary>
    /// Uses exact, case-sensitive string equality against the cached name.
    /// </summary>
    public bool IsName(string name)
    {
        return SceneRoot.Equals(name, _sceneName);
    }

    public bool ShouldBeLoaded()
    {
        if (_progressionRestrictions == null) return true;

        // Cached save data takes precedence. Without it, the scene loads only if a Player-tagged
        // object exists and its progression and inventory loadout components satisfy the
        // restrictions.
        if (GlobalSingletonWrapper<SaveLoadMgr>.Instance.HasCachedPlayerSaveData) return _progressionRestrictions.IsSatisfied(GlobalSingletonWrapper<SaveLoadMgr>.Instance.CachedPlayerSaveData);
        GameObject player = GameObject.FindGameObjectWithTag("Player");
        if (!player) return false;
        return _progressionRestrictions.IsSatisfied(player.GetComponent<ProgressionLoadoutMgr>(), player.GetComponent<InventoryLoadoutMgr>());
    }
}
