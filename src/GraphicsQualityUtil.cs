/// <summary>
/// Maps a GraphicsQuality tier to its neighbouring tiers and to a full Quality.SettingsMap. Both
/// step methods clamp at the ends by comparison, not arithmetic. ApplyToSettings picks one of four
/// preset blocks and writes a fixed frame cap and vsync straight to the Quality globals. It then
/// applies the map with the caller's texture size and memory.
/// </summary>
public static class GraphicsQualityUtil
{
    public static GraphicsQuality GetNextHighestQuality(
        GraphicsQuality graphicsQuality)
    {
        // Anything below LOW becomes LOW and anything below NORMAL becomes NORMAL; the rest
        // becomes HIGH, so stepping up from HIGH returns HIGH.
        return (graphicsQuality < GraphicsQuality.LOW)
            ? GraphicsQuality.LOW
            : (graphicsQuality < GraphicsQuality.NORMAL)
                ? GraphicsQuality.NORMAL
                : GraphicsQuality.HIGH;
    }

    public static GraphicsQuality GetNextLowestQuality(
        GraphicsQuality graphicsQuality)
    {
        // This mirrors the step up: above NORMAL becomes NORMAL, above LOW becomes LOW, and
        // everything else becomes MINIMAL.
        return (graphicsQuality > GraphicsQuality.NORMAL)
            ? GraphicsQuality.NORMAL
            : (graphicsQuality > GraphicsQuality.LOW)
                ? GraphicsQuality.LOW
                : GraphicsQuality.MINIMAL;
    }

    public static void ApplyToSettings(
        GraphicsQuality graphicsQuality,
        Quality.ETextureSize textureSize,
        Quality.EMemory memory)
    {
        Quality.SettingsMap settings = new Quality.SettingsMap();

        // Tiers are tested with >= from the top down, so any value at or above HIGH gets this
        // block. Every block sets the same seven fields of the fresh map.
        if (graphicsQuality >= GraphicsQuality.HIGH)
        {
            settings.shaderDetail = Quality.EShaderDetail.Medium;
            settings.particles = Quality.EParticles.High;
            settings.modelDetail = Quality.EModelDetail.High;
            settings.postEffects = Quality.EPostEffects.Medium;
            settings.shadows = Quality.EShadows.Low;
            settings.cpuPower = Quality.ECPUPower.Normal;
            settings.water = Quality.EWater.High;
        }
        else if (graphicsQuality >= GraphicsQuality.NORMAL)
        {
            settings.shaderDetail = Quality.EShaderDetail.Low;
            settings.modelDetail = Quality.EModelDetail.Medium;
            settings.particles = Quality.EParticles.Medium;
            settings.postEffects = Quality.EPostEffects.Medium;
            settings.shadows = Quality.EShadows.Low;
            settings.cpuPower = Quality.ECPUPower.Normal;
            settings.water = Quality.EWater.Medium;
        }
        else if (graphicsQuality >= GraphicsQuality.LOW)
        {
            settings.shaderDetail = Quality.EShaderDetail.Low;
            settings.modelDetail = Quality.EModelDetail.Low;
            settings.particles = Quality.EParticles.Low;
            settings.postEffects = Quality.EPostEffects.Low;
            settings.shadows = Quality.EShadows.Low;
            settings.cpuPower = Quality.ECPUPower.Normal;
            settings.water = Quality.EWater.Low;
        }
        else
        {
            settings.shaderDetail = Quality.EShaderDetail.VeryLow;
            settings.modelDetail = Quality.EModelDetail.VeryLow;
            settings.particles = Quality.EParticles.VeryLow;
            settings.postEffects = Quality.EPostEffects.VeryLow;
            settings.shadows = Quality.EShadows.VeryLow;
            settings.cpuPower = Quality.ECPUPower.VeryLow;
            settings.water = Quality.EWater.VeryLow;
        }

        // The cap is 30 for every tier and is written to the global Quality state, not the map,
        // before Apply runs. Vsync takes whatever AutoDetection picks as close to that rate, with
        // 10 as the second argument.
        int desiredFramerate = 30;
        Quality.FPSCap.Effective.Value = desiredFramerate;

        Quality.VSync.Effective.EValue
            = Quality.AutoDetection.GetVsyncCloseToFramerate(
                desiredFramerate,
                10);

        settings.textureSize = textureSize;
        settings.memory = memory;

        settings.Apply(true);
    }
}
