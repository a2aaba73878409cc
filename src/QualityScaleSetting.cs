using UnityEngine;

/// <summary>
/// Quality scale. This should be changed when graphics options are adjusted. Smaller = less GPU or CPU intensive
/// </summary>
public static class QualityScaleSetting
{
    /// <summary>
    /// No initializer, so Minimal is 0.
    /// </summary>
    public static readonly float Minimal;
    public static readonly float Low = 0.5f;
    public static readonly float Normal = 1.0f;
    public static readonly float High = 2.0f;
}
