/*
 * Serializable settings for one quality tier: a tier number, the VRAM needed for fallback
 * selection, a quality settings map, a resolution preference and an FPS cap.
 */
using System;
using UnityEngine;

namespace PCI
{
    [Serializable]
    public class TierSettings
    {
        [SerializeField]
        private int _fallbackVRAMRequirement = 0;

        [SerializeField]
        private QualitySettingsMapSO _map = null;

        [SerializeField]
        private Quality.ResolutionPreference _resolutionPreference = default;

        [SerializeField]
        private int _tier = int.MaxValue;

        [SerializeField]
        private int _fpsCap = 30;

        public int Tier => _tier;

        public int FallbackVRAMRequirement => _fallbackVRAMRequirement;

        public QualitySettingsMapSO Map => _map;

        /// <summary>
        /// Values below 30 are raised to 30, so 20 reads as 30 and 60 stays 60.
        /// </summary>
        public int FpsCap => _fpsCap >= 30 ? _fpsCap : 30;

        public Quality.ResolutionPreference ResolutionPreference => _resolutionPreference;
    }
}
