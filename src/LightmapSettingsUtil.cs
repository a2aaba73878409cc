using UnityEngine;

/// <summary>
/// Helpers over the lightmap array of LightmapSettings, whose slots scenes fill and empty as they
/// stream in and out.
/// </summary>
public static class LightmapSettingsUtil
{
    /// <summary>
    /// True for an index inside the array whose slot holds a lightmap.
    /// </summary>
    public static bool IsIndexValid(int index)
    {
        LightmapData[] lightmaps = LightmapSettings.lightmaps;
        return index >= 0 && index < lightmaps.Length && lightmaps[index] != null;
    }

    /// <summary>
    /// Takes the slot out of the array; the slots after it move down by one, so renderers that
    /// pointed past it must be fixed. False when the index is out of range.
    /// </summary>
    public static bool RemoveAt(int index)
    {
        LightmapData[] lightmaps = LightmapSettings.lightmaps;
        if (index < 0 || index >= lightmaps.Length)
        {
            return false;
        }
        LightmapData[] remaining = new LightmapData[lightmaps.Length - 1];
        System.Array.Copy(lightmaps, 0, remaining, 0, index);
        System.Array.Copy(lightmaps, index + 1, remaining, index, lightmaps.Length - index - 1);
        LightmapSettings.lightmaps = remaining;
        return true;
    }

    /// <summary>
    /// The slot holding exactly these two textures, or -1.
    /// </summary>
    public static int GetIndex(Texture2D lightmapFar, Texture2D lightmapNear)
    {
        LightmapData[] lightmaps = LightmapSettings.lightmaps;
        for (int i = 0; i < lightmaps.Length; ++i)
        {
            if (lightmaps[i] != null && lightmaps[i].lightmapFar == lightmapFar && lightmaps[i].lightmapNear == lightmapNear)
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// How many slots of the array are empty.
    /// </summary>
    public static int GetFragmentation()
    {
        LightmapData[] lightmaps = LightmapSettings.lightmaps;
        int emptySlots = 0;
        for (int i = 0; i < lightmaps.Length; ++i)
        {
            if (lightmaps[i] == null)
            {
                ++emptySlots;
            }
        }
        return emptySlots;
    }
}
