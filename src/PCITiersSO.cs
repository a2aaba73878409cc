/*
 * Resolves quality settings for a device. TryGetTier finds the tier for a PCI vendor and device id
 * in the hierarchy table, and GetTierSettings picks settings for that tier. GetFallbackSettings
 * picks by VRAM instead. Lower tier numbers are preferred, and both selectors fall back to the
 * highest-numbered tier.
 */
using UnityEngine;

/// <summary>
/// Parses tier data by the Tier step. Assumes tier heirarchy is already the pci->tier map.
/// </summary>
public class PCITiersSO : ScriptableObject
{
    [SerializeField]
    private PCI.HeirarchyEntry[] _heirarchy = null;

    [SerializeField]
    private PCI.TierSettings[] _tiers = null;

    /// <summary>
    /// Get the best settings under a specified tier
    /// </summary>
    public PCI.TierSettings GetTierSettings(int deviceTier)
    {
        PCI.TierSettings ret = null;

        // Keeps the lowest tier number that is still at or above deviceTier. For example, tiers 0,
        // 1 and 3 with deviceTier 2 yield 3. On equal numbers the later entry wins.
        for (int i = 0; i < _tiers.Length; i++)
        {
            if (ret == null || _tiers[i].Tier <= ret.Tier)
                if (deviceTier <= _tiers[i].Tier)
                    ret = _tiers[i];
        }

        // If no tier is numbered at or above deviceTier, the highest-numbered tier is used
        // instead.
        return ret != null ? ret : GetLowestQualityTier();
    }

    private PCI.TierSettings GetLowestQualityTier()
    {
        PCI.TierSettings ret = null;

        for (int i = 0; i < _tiers.Length; i++)
        {
            // Returns the entry with the largest Tier number, or the last one on ties. It returns
            // null only for an empty array.
            if (ret == null || _tiers[i].Tier >= ret.Tier)
                ret = _tiers[i];
        }

        return ret;
    }

    /// <summary>
    /// Get the best settings given a VRAM amount supplied.
    /// </summary>
    public PCI.TierSettings GetFallbackSettings(int vram)
    {
        PCI.TierSettings ret = null;

        for (int i = 0; i < _tiers.Length; i++)
        {
            // Picks the lowest tier number whose VRAM requirement vram meets. For example, with
            // tier 0 needing 4096 and tier 1 needing 2048, a vram of 3000 gives tier 1.
            if (ret == null || _tiers[i].Tier <= ret.Tier)
                if (vram >= _tiers[i].FallbackVRAMRequirement)
                    ret = _tiers[i];
        }

        return ret != null ? ret : GetLowestQualityTier();
    }

    public bool TryGetTier(PCI.Id id, out int tier)
    {
        bool found = false;
        tier = int.MaxValue;

        // Linear scan in which the first matching entry wins; on no match, tier stays
        // int.MaxValue.
        for (int i = 0; i < _heirarchy.Length; i++)
        {
            if (id.Equals(_heirarchy[i].id))
            {
                found = true;
                tier = _heirarchy[i].tier;
                break;
            }
        }

        return found;
    }

    public bool TryGetTier(int deviceId, int vendorId, out int tier)
    {
        // Wraps the raw ids into a PCI.Id, with vendorId stored as the manufacturer.
        PCI.Id id = new PCI.Id();
        id.deviceID = deviceId;
        id.manufacturer = vendorId;
        return TryGetTier(id, out tier);
    }
}
