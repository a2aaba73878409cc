/*
 * Asset variant of the free-axis base that exposes serialized player camera settings through the
 * same interface.
 */
using UnityEngine;

public sealed class PlayerFreeAxisSettingsSO : BaseFreeAxisSettingsSO
{
    [SerializeField]
    private BioCamSystem.PlayerFreeAxisSettings data;

    public override BioCamSystem.IFreeAxisSettings Data => data;
}
