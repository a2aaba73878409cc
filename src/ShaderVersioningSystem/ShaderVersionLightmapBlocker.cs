/*
 * When the shader version equals disableOnVersion, sets lightmap index -1 on every renderer under
 * this object, inactive ones included; Unity treats -1 as not lightmapped. The check runs in Awake
 * for the platform emulation mode or in BuildExecute for a given version, and the component
 * removes itself afterwards.
 */
using UnityEngine;

namespace ShaderVersioningSystem
{
    public class ShaderVersionLightmapBlocker : MonoBehaviour, IShaderVersionAction
    {
        public ShaderVersion disableOnVersion;

        [SerializeField]
        private bool _isPrefab = false;

        public bool IsPrefab => _isPrefab;

        void Awake()
        {
            DisableLightmapsOnRenderersFor(PlatformVersioningSystem.PlatformVersioningSystemUtil.GetPlatformEmulationMode().ShaderType);
            Destroy(this);
        }

        public void BuildExecute(ShaderVersion forVersion)
        {
            DisableLightmapsOnRenderersFor(forVersion);
            DestroyImmediate(this, true);
        }

        private void DisableLightmapsOnRenderersFor(ShaderVersion forVersion)
        {
            if(forVersion == disableOnVersion)
            {
                var renderers = GetComponentsInChildren<Renderer>(true);
                for(int i = 0; i < renderers.Length; i++)
                {
                    renderers[i].lightmapIndex = -1;
                }
            }
        }
    }
}
