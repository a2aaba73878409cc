/*
 * Stores free-axis camera settings as assets. The abstract base exposes them through an interface,
 * and the sealed subclass returns its serialized FreeAxisSettings.
 */
using UnityEngine;

public abstract class BaseFreeAxisSettingsSO : ScriptableObject
{
    public abstract BioCamSystem.IFreeAxisSettings Data { get; }
}

public sealed class FreeAxisSettingsSO : BaseFreeAxisSettingsSO
{
    [SerializeField]
    private BioCamSystem.FreeAxisSettings data;

    public override BioCamSystem.IFreeAxisSettings Data => data;
}
