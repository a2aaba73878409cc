/*
 * Satisfied when the platform reported by BuildPlatformUtil.GetPlatform has its flag set in the
 * serialized mask.
 */
using UnityEngine;
using PlatformVersioningSystem;

public class PlatformBasedSatisfiable : MonoBehaviour, ISatisfiable
{
    [EnumFlags]
    [SerializeField]
    BuildPlatformFlags _platforms;
    
    public bool IsSatisfied()
    {
        return BuildPlatformUtil.ShouldExistOnPlatform(_platforms, BuildPlatformUtil.GetPlatform());
    }
}
