/*
 * Extends the base phase audio data with one thumbnail sprite, returned by Thumbnail.
 */
using UnityEngine;

namespace TorbeRen
{
    [System.Serializable]
    public class HaystackSettingsOrbAudioDataPhaseTwo : HaystackSettingsOrbAudioData
    {
        [SerializeField]
        private Sprite _thumbnailPhoto;

        #region Getters
        public Sprite Thumbnail { get { return _thumbnailPhoto; } }
        #endregion Getters
    }
}
