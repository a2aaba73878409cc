/*
 * Holds the emulated platform and shader version in an asset, which is loaded from Resources on
 * first request and cached. When USE_EMULATION_MODE is defined, BuildPlatformUtil.GetPlatform
 * reads its platform.
 */
using PlatformVersioningSystem;
using UnityEngine;

namespace PlatformVersioningSystem
{
    // This scriptable object contains settings used within the project
    //  for emulation purposes only.  This helps determine how the build
    //  should look/act based on the target platform.
    public class PlatformEmulationMode : ScriptableObject
    {
        [SerializeField]
        private BuildPlatform _platform;
        public BuildPlatform Platform
        {
            get { return _platform; }
        }

        [SerializeField]
        private ShaderVersioningSystem.ShaderVersion _shaderType;
        public ShaderVersioningSystem.ShaderVersion ShaderType
        {
            get { return _shaderType; }
        }

        /// <summary>
        /// Defaults for instances that have no saved values: the PC platform and the physically
        /// based shader.
        /// </summary>
        private PlatformEmulationMode()
        {
            _platform   = BuildPlatform.PC;
            _shaderType = ShaderVersioningSystem.ShaderVersion.PhysicallyBased;
        }
    }

    public static class PlatformVersioningSystemUtil
    {
        #region Constants
        /// <summary>
        /// Folder name shared by the paths below. BaseRerouterDataSet appends its own subfolder to
        /// the project-relative path.
        /// </summary>
        private const string PVS_DIRECTORY_NAME = "PlatformVersioningSystemData";

        // Resource Paths
        public const string DATA_PATH_REL_PROJECT  = "Assets/" + PVS_DIRECTORY_NAME + "/";

        /// <summary>
        /// Relative to a Resources folder, which is the form Resources.Load expects. The next
        /// constant gives the same folder relative to the project.
        /// </summary>
        public const string RESOURCE_DATA_PATH_REL_RESOURCES = PVS_DIRECTORY_NAME + "/";
        public const string RESOURCE_DATA_PATH_REL_PROJECT   = "Assets/Resources/" + PVS_DIRECTORY_NAME + "/";
        #endregion

        private const string EMULATION_MODE_NAME = "EmulationMode";

        private static PlatformEmulationMode _cachedPlatformEmulationMode = null;
        public static PlatformEmulationMode GetPlatformEmulationMode()
        {
            // A failed load leaves the cache null, so each later call tries again until the asset
            // exists. Unity's null check also treats a destroyed asset as missing.
            if (_cachedPlatformEmulationMode == null)
            {
                _cachedPlatformEmulationMode = LoadPlatformEmulationMode();
            }
            return _cachedPlatformEmulationMode;
        }


        #region Platform Emulation Mode
        private static PlatformEmulationMode LoadPlatformEmulationMode()
        {
            PlatformEmulationMode platformEmulationModeReference = Resources.Load<PlatformEmulationMode>(RESOURCE_DATA_PATH_REL_RESOURCES + EMULATION_MODE_NAME);

            return platformEmulationModeReference;
        }
        #endregion
    }
}
