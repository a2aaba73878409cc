/*
 * Keeps an object only for one shader version. At runtime Awake compares ActiveVersion with the
 * platform emulation mode's shader type, and at build time BuildExecute compares it with a given
 * version. On a mismatch the whole GameObject is removed, otherwise only this component, so the
 * component never outlives the decision.
 */
using PlatformVersioningSystem;
using UnityEngine;

namespace ShaderVersioningSystem
{
    public class ShaderVersionDestructor : MonoBehaviour, IShaderVersionAction
    {
        [SerializeField]
        private ShaderVersion _activeVersion;

        public ShaderVersion ActiveVersion => _activeVersion;

        [SerializeField]
        private bool _isPrefab = false;

        public bool IsPrefab => _isPrefab;

        void Awake()
        {
            ShaderVersion current = PlatformVersioningSystemUtil.GetPlatformEmulationMode().ShaderType;

            if(ShouldDestroy(current))
            {
                // Destroy dynamic art
                DynamicArt[] arts = GetComponentsInChildren<DynamicArt>();
                // Dynamic art under this object is destroyed explicitly before the object itself.
                for (int i = 0; i < arts.Length; i++) Destroy(arts[i].gameObject);

                // Destroy game object
                Destroy(gameObject);
            }
            else
            {
                // Destroy self
                Destroy(this);
            }
        }

        public void BuildExecute(ShaderVersion forVersion)
        {
            if(ShouldDestroy(forVersion))
            {
                // allowDestroyingAssets is set, so the destruction also applies when the object is
                // an asset such as a prefab.
                DestroyImmediate(gameObject, true);
            }
            else
            {
                DestroyImmediate(this, true);
            }
        }

        private bool ShouldDestroy(ShaderVersion current) => !(ActiveVersion == current);
    }
}
