/*
 * Replaces the target material list of the required MaterialParameterPasser with a serialized
 * mobile list when the shader version is Mobile. This runs at runtime from the platform emulation
 * mode or at build time through BuildExecute, and the component then removes itself.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ShaderVersioningSystem
{
    [RequireComponent(typeof(MaterialParameterPasser))]
    public class ShaderVersionMPPOverride : MonoBehaviour, IShaderVersionAction
    {
        [SerializeField]
        private List<Material> _mobileMaterials = null;

        [SerializeField]
        private bool _isPrefab = false;

        public bool IsPrefab => _isPrefab;

        void Awake()
        {
            SwapToVersion(PlatformVersioningSystem.PlatformVersioningSystemUtil.GetPlatformEmulationMode().ShaderType);
            Destroy(this);
        }

        public void BuildExecute(ShaderVersion forVersion)
        {
            SwapToVersion(forVersion);
            DestroyImmediate(this, true);
        }

        private void SwapToVersion(ShaderVersion version)
        {
            if (version == ShaderVersion.Mobile)
            {
                MaterialParameterPasser mpp = GetComponent<MaterialParameterPasser>();
                if (mpp != null)
                {
                    // Clearing first makes the mobile materials replace the list rather than
                    // extend it. Other versions leave the list unchanged.
                    mpp.TargetMaterials.Clear();
                    mpp.TargetMaterials.AddRange(_mobileMaterials);
                }
            }
        }
    }
}
