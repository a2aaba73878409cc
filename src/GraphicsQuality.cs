/// <summary>
/// Legacy mobile quality tiers, lowest first; GraphicsQualityUtil relies on this order.
/// </summary>
public enum GraphicsQuality
{
    MINIMAL,
    LOW,
    NORMAL,
    HIGH
}
