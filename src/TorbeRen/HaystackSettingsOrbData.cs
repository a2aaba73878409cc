/*
 * Per-orb component holding the text shown for the orb, whether it was picked in phases one and
 * two, and one audio data block per phase. Init must run before spectrum data is available, since
 * it parses each block and then passes the object to BaseLocalizedAttribute.LocalizeStrings. The
 * phase getters map 1, 2 and 3 to the matching block; unknown phases fall back to phase-one audio
 * values and to null for photos. The name, location, date, IP and coordinate getters take a phase
 * but return the same field for every phase.
 */
using UnityEngine;

namespace TorbeRen
{
    public class HaystackSettingsOrbData : MonoBehaviour
    {
        [SerializeField]
        HaystackSettingsOrbAudioData _phaseOneData;
        [SerializeField]
        HaystackSettingsOrbAudioDataPhaseTwo _phaseTwoData;
        [SerializeField]
        HaystackSettingsOrbAudioDataPhaseThree _phaseThreeData;

		/// <summary>
		/// Set by PickInPhase; PickedForLastPhase reads only the phase-two flag.
		/// </summary>
		private bool _selectedInPhaseOne = false;

        private bool _selectedInPhaseTwo = false;

        [LocId, SerializeField]
        private string _name = "Name";

        [LocId, SerializeField]
        private string _location = "Rivertown, ST";

        [SerializeField]
        private string _coordinates = "35°2 44 N 85°16 2 W";

        [SerializeField, LocId]
        private string _date = "09:23:21 12/18/2012";

        [SerializeField]
        private string _ip = "127.0.0.1";

        public void Init()
        {
            this._phaseOneData.Init();
            this._phaseTwoData.Init();
            this._phaseThreeData.Init();

            BaseLocalizedAttribute.LocalizeStrings(this);
        }

        /// <summary>
        /// Picking only ever sets a flag and nothing here clears it; phases other than 1 and 2 are
        /// ignored.
        /// </summary>
        public void PickInPhase(int phase)
        {
            switch(phase)
            {
                case 1:
                    _selectedInPhaseOne = true;
                    break;
                case 2:
                    _selectedInPhaseTwo = true;
                    break;
            }
        }

        /// <summary>
        /// HaystackSettings uses this to decide which orbs count toward the phase-three audio
        /// duration.
        /// </summary>
        public bool PickedForLastPhase { get { return _selectedInPhaseTwo; } }

        #region Getters

        public string GetName(int phase)
        {
            return _name;
        }

        public string GetLocation(int phase)
        {
            return _location;
        }

        public string GetDate(int phase)
        {
            return _date;
        }

        public string GetIP(int phase)
        {
            return _ip;
        }

        public string GetCoordinates(int phase)
        {
            return _coordinates;
        }

        /// <summary>
        /// Phase 0 or 4 returns the phase-one sheet, and the audio getters below fall back to
        /// phase-one values the same way.
        /// </summary>
        public string GetAudioCueSheet(int phase)
        {
            switch(phase)
            {
                case 1:
                    return _phaseOneData.CueSheet;
                case 2:
                    return _phaseTwoData.CueSheet;
                case 3:
                    return _phaseThreeData.CueSheet;
                default:
                    return _phaseOneData.CueSheet;
            }
        }

        public string GetAudioCue(int phase)
        {
            switch (phase)
            {
                case 1:
                    return _phaseOneData.CueName;
                case 2:
                    return _phaseTwoData.CueName;
                case 3:
                    return _phaseThreeData.CueName;
                default:
                    return _phaseOneData.CueName;
            }
        }

        public float[][] GetAudioSpectrum(int phase)
        {
            switch (phase)
            {
                case 1:
                    return _phaseOneData.SpectrumData;
                case 2:
                    return _phaseTwoData.SpectrumData;
                case 3:
                    return _phaseThreeData.SpectrumData;
                default:
                    return _phaseOneData.SpectrumData;
            }
        }

        public float GetAudioDuration(int phase)
        {
            switch (phase)
            {
                case 1:
                    return _phaseOneData.AudioDuration;
                case 2:
                    return _phaseTwoData.AudioDuration;
                case 3:
                    return _phaseThreeData.AudioDuration;
                default:
                    return _phaseOneData.AudioDuration;
            }
        }

        public float GetAudioSpectrumDelay(int phase)
        {
            switch (phase)
            {
                case 1:
                    return _phaseOneData.SpectrumDataDelay;
                case 2:
                    return _phaseTwoData.SpectrumDataDelay;
                case 3:
                    return _phaseThreeData.SpectrumDataDelay;
                default:
                    return _phaseOneData.SpectrumDataDelay;
            }
        }

        public Sprite GetThumbnailPhoto(int phase)
        {
            switch(phase)
            {
                case 1:
                    // No Icons in Phase One
                    return null;
                case 2:
                    // Phase 3 returns the thumbnail set on the phase-three block, which inherits
                    // the field from the phase-two type.
                    return _phaseTwoData.Thumbnail;
                case 3:
                    return _phaseThreeData.Thumbnail;
                default:
                    return null;
            }
        }

        public Sprite[] GetSlideshowPhotos(int phase)
        {
            // Only phase 3 carries a slideshow; every other phase gets null.
            switch (phase)
            {
                case 3:
                    return _phaseThreeData.Photos;
            }
            return null;
        }

        public int[] GetSlideshowPhotoTimes(int phase)
        {
            switch (phase)
            {
                case 3:
                    // Returns the lazily sized Times array, so reading it may resize the stored
                    // times of the phase-three block.
                    return _phaseThreeData.Times;
            }
            return null;
        }

        #endregion Getters
    }
}
