/*
 * Extends the phase-two audio data with slideshow photos and an int array named _startTimeMs,
 * whose length Times keeps at one less than the photo count.
 */
using UnityEngine;
using System;

namespace TorbeRen
{
    [System.Serializable]
    public class HaystackSettingsOrbAudioDataPhaseThree : HaystackSettingsOrbAudioDataPhaseTwo
    {
        [SerializeField]
        private Sprite[] _slideshowPhotos;
        [SerializeField]
        private int[] _startTimeMs;

        #region Getters
        public Sprite[] Photos { get { return _slideshowPhotos;  } }
        public int[] Times
        {
            get
            {
                // Lazy allocate an array if needed based off of the number of photos
                if (_slideshowPhotos != null && _slideshowPhotos.Length > 1)
                {
                    // Four photos give a three-entry array, and an array of the wrong length is
                    // replaced by zeros, losing its values. With zero or one photo, or no photos
                    // set, the field is returned unchanged and may be null.
                    if (_startTimeMs == null || _startTimeMs.Length != _slideshowPhotos.Length - 1)
                    {
                        _startTimeMs = new int[_slideshowPhotos.Length - 1];
                    }
                }
                return _startTimeMs;
            }
        }
        #endregion Getters
    }
}
