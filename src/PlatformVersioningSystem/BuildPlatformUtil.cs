using System;
using System.Collections.Generic;
using UnityEngine;

namespace PlatformVersioningSystem
{

    public static class BuildPlatformUtil
    {
        #region Constants

        // Flag combinations
        public const BuildPlatformFlags MOBILE_PLATFORMS = (BuildPlatformFlags.IOS | BuildPlatformFlags.ANDROID | BuildPlatformFlags.AMAZON | BuildPlatformFlags.PSP2);
        public const BuildPlatformFlags ALL_SUPPORTED_PLATFORMS = (BuildPlatformFlags.IOS | BuildPlatformFlags.PC | BuildPlatformFlags.ANDROID | BuildPlatformFlags.AMAZON | BuildPlatformFlags.MAC | BuildPlatformFlags.PS4 | BuildPlatformFlags.PSP2);
        public const BuildPlatformFlags DESKTOP_PLATFORMS = (BuildPlatformFlags.PC | BuildPlatformFlags.MAC);
        public const BuildPlatformFlags CONSOLE_PLATFORMS = (BuildPlatformFlags.PS4 | BuildPlatformFlags.PSP2);
        public const BuildPlatformFlags ANDROID_BASED_PLATFORMS = (BuildPlatformFlags.ANDROID | BuildPlatformFlags.AMAZON);
        public const BuildPlatformFlags PLAYSTATION_PLATFORMS = (BuildPlatformFlags.PS4 | BuildPlatformFlags.PSP2);

        #endregion


        public static BuildPlatformFlags GetAsFlags(BuildPlatform platform)
        {
            return (BuildPlatformFlags)platform;
        }

        public static bool ShouldExistOnPlatform(BuildPlatformFlags platformsToExistOn, BuildPlatform platform)
        {
            return ((platformsToExistOn & BuildPlatformUtil.GetAsFlags(platform)) != 0);
        }


        #region Platform Flag Helper Methods

        public static bool IsMobilePlatform()
        {
            return IsMobilePlatform(GetPlatform());
        }

        public static bool IsMobilePlatform(BuildPlatform platform)
        {
            return ((MOBILE_PLATFORMS & BuildPlatformUtil.GetAsFlags(platform)) != 0);
        }

        public static bool IsAndroidBasedPlatform()
        {
            return IsAndroidBasedPlatform(GetPlatform());
        }

        public static bool IsAndroidBasedPlatform(BuildPlatform platform)
        {
            return ((ANDROID_BASED_PLATFORMS & BuildPlatformUtil.GetAsFlags(platform)) != 0);
        }

        public static bool IsDesktopPlatform()
        {
            return IsDesktopPlatform(GetPlatform());
        }

        public static bool IsDesktopPlatform(BuildPlatform platform)
        {
            return ((DESKTOP_PLATFORMS & BuildPlatformUtil.GetAsFlags(platform)) != 0);
        }

        public static bool IsConsolePlatform()
        {
            return IsConsolePlatform(GetPlatform());
        }

        public static bool IsConsolePlatform(BuildPlatform platform)
        {
            return ((CONSOLE_PLATFORMS & BuildPlatformUtil.GetAsFlags(platform)) != 0);
        }

        public static bool IsPlaystationPlatform()
        {
            return IsPlaystationPlatform(GetPlatform());
        }

        public static bool IsPlaystationPlatform(BuildPlatform platform)
        {
            return ((PLAYSTATION_PLATFORMS & BuildPlatformUtil.GetAsFlags(platform)) != 0);
        }

        #endregion



        public static BuildPlatform GetBuildPlatform()
        {
            // Get Platform based on Unity Preprocessor Directives
            BuildPlatform platform = BuildPlatform.PC;

     #if UNITY_STANDALONE_WIN
            platform = BuildPlatform.PC;
     #elif UNITY_STANDALONE_OSX
            platform = BuildPlatform.MAC;
     #elif UNITY_IOS
            platform = BuildPlatform.IOS;
     #elif UNITY_ANDROID
            platform = BuildPlatform.ANDROID;
     #elif UNITY_WSA
            platform = BuildPlatform.XB1;
     #elif UNITY_WINRT
            platform = BuildPlatform.XB1;
     #elif UNITY_PSP2
            platform = BuildPlatform.PSP2;
     #elif UNITY_PS4
            platform = BuildPlatform.PS4;
     #else
            platform = BuildPlatform.PC;
            Debug.LogWarning("Unable to determine the current platform, defaulting to " + platform);
     #endif

            return platform;
        }

        public static BuildPlatform GetPlatform()
        {
            BuildPlatform platform;
 #if USE_EMULATION_MODE
            PlatformEmulationMode emulationMode = PlatformVersioningSystemUtil.GetPlatformEmulationMode();
            platform = emulationMode.Platform;
 #else
            platform = GetBuildPlatform();
 #endif
            return platform;
        }
    }

    public class BuildSettings
    {
        private BuildPlatform _buildPlatform;
        public BuildPlatform BuildPlatform
        {
            get { return _buildPlatform; }
            set { _buildPlatform = value; }
        }

        private bool _isDebug;
        public bool IsDebug
        {
            get { return _isDebug; }
            set { _isDebug = value; }
        }

        public BuildSettings()
        {
            _buildPlatform = BuildPlatform.NONE;
            _isDebug = false;
        }

        public BuildSettings(BuildPlatform buildPlatform, bool isDebug)
        {
            _buildPlatform = buildPlatform;
            _isDebug = isDebug;
        }
    }

    public class PlatformDependentDestructor : MonoBehaviour
    {
        #region Constants
        private const int MINIMUM_COMPONENTS_REQUIRED = 2; // NOTE: Transform & PlatformDependentDestructor

        #endregion

        #region Object Platform Settings
        [Serializable]
        public class ObjectPlatformSettings
        {
            [SerializeField]
            private UnityEngine.Object _target;
            public UnityEngine.Object Target
            {
                get { return _target; }
            }

            [EnumFlags]
            [SerializeField]
            private BuildPlatformFlags _platformsToRemainOn;
            public BuildPlatformFlags PlatformsToRemainOn
            {
                get { return _platformsToRemainOn; }
                set { _platformsToRemainOn = value; }
            }

            [SerializeField]
            bool _initialEnableState = true;
            public bool InitialEnableState
            {
                get { return _initialEnableState; }
            }


            public DeleteResults SetInitialStateOfPlatformDependentObject(BuildPlatform platform, string destructorGameObjectName)
            {
                DeleteResults result;
                if (Target != null)
                {
                    bool shouldExistOnPlatform = ShouldExistOnPlatform(platform);
                    if (shouldExistOnPlatform)
                    {
                        SetEnableStateOfObjectToInitial();

                        result = DeleteResults.NotDeleted;
                    }
                    else
                    {
                        UnityEngine.Object.DestroyImmediate(Target);

                        result = DeleteResults.Deleted;
                    }
                }
                else
                {
                    result = DeleteResults.NotFound;
                }
                return result;
            }

            bool ShouldExistOnPlatform(BuildPlatform platform)
            {
                return BuildPlatformUtil.ShouldExistOnPlatform(PlatformsToRemainOn, platform);
            }

            void SetEnableStateOfObjectToInitial()
            {
                GameObject targetAsGameObject = (Target as GameObject);
                if (targetAsGameObject != null)
                {
                    if (targetAsGameObject.activeSelf != InitialEnableState)
                        targetAsGameObject.SetActive(InitialEnableState);
                }
                else
                {
                    Behaviour targetAsBehaviour = (Target as Behaviour);
                    if (targetAsBehaviour != null && targetAsBehaviour.enabled != InitialEnableState)
                        targetAsBehaviour.enabled = InitialEnableState;
                }
            }
        }
        #endregion


        [SerializeField]
        private List<ObjectPlatformSettings> _platformDependentObjects;
        public List<ObjectPlatformSettings> PlatformDependentObjects
        {
            get { return _platformDependentObjects; }
        }


        void Awake()
        {
            int objectsPreserved, objectsDestroyed;
            SetInitialStateOfPlatformDependentObjects(BuildPlatformUtil.GetPlatform(), out objectsPreserved, out objectsDestroyed);

            Debug.Log("[PlatformDependentDestructor] Preserved " + objectsPreserved + " objects. Destroyed " + objectsDestroyed + " objects.");
            Debug.LogError("[PlatformDependentDestructor] Destructing objects at runtime in build while USE_EMULATION_MODE is not defined. This means that the build process failed to evaulate this at build time.");
        }

        public void SetInitialStateOfPlatformDependentObjects(BuildPlatform buildPlatform, out int objectsPreserved, out int objectsDestroyed)
        {
            objectsPreserved = 0;
            objectsDestroyed = 0;

            if (_platformDependentObjects != null)
            {
                for (int i = 0; i < _platformDependentObjects.Count; ++i)
                {
                    if (_platformDependentObjects[i] != null)
                    {
                        DeleteResults results = _platformDependentObjects[i].SetInitialStateOfPlatformDependentObject(buildPlatform, this.name);
                        switch (results)
                        {
                            case DeleteResults.Deleted:     objectsDestroyed++; break;
                            case DeleteResults.NotDeleted:  objectsPreserved++; break;
                        }
                    }
                }
            }

            if (CanDestroyEntireGameObject())
            {
                DestroyImmediate(gameObject);
            }
            else
            {
                DestroyImmediate(this);
            }
        }


        #region Helper methods

        bool CanDestroyEntireGameObject()
        {
            return (GameObjectUtil.GetDescendentGameObjectCount(gameObject) == 0
                 && GameObjectUtil.GetComponentCount(gameObject) == MINIMUM_COMPONENTS_REQUIRED);
        }

        #endregion
    }
}
