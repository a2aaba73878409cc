/*
 * When the shader version equals enableOnVersion (Mobile by default), turns on light probe use for
 * every renderer under this object, inactive ones included. Awake applies this for the platform
 * emulation mode and BuildExecute for a given version, and both then remove the component.
 */
using UnityEngine;

namespace ShaderVersioningSystem
{
    public class ShaderVersionLightProbeEnabler : MonoBehaviour, IShaderVersionAction
    {
        public ShaderVersion enableOnVersion = ShaderVersion.Mobile;

        [SerializeField]
        private bool _isPrefab = false;

        public bool IsPrefab => _isPrefab;

        private void Awake()
        {
            EnableLightProbesOnRenderersFor(PlatformVersioningSystem.PlatformVersioningSystemUtil.GetPlatformEmulationMode().ShaderType);
            Destroy(this);
        }

        public void BuildExecute(ShaderVersion forVersion)
        {
            EnableLightProbesOnRenderersFor(forVersion);
            DestroyImmediate(this, true);
        }

        private void EnableLightProbesOnRenderersFor(ShaderVersion forVersion)
        {
            if (forVersion == enableOnVersion)
            {
                var renderers = GetComponentsInChildren<Renderer>(true);
                for (int i = 0; i < renderers.Length; i++)
                {
                    renderers[i].useLightProbes = true;
                }
            }
        }
    }
}
