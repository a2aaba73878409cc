/*
 * Holds the orb data for the sequence. Init initializes every orb and collects the distinct,
 * non-empty cue sheet names across phases 1 to _phasesCount, which AudioCueSheets returns
 * afterwards; before Init it returns null. AudioDurationForPhaseThree adds up the phase-3 audio
 * duration of each orb picked in phase two.
 */
using UnityEngine;
using System.Collections.Generic;

namespace TorbeRen
{
    public class HaystackSettings : MonoBehaviour
    {
        [SerializeField]
        private HaystackSettingsOrbData[] _orbs;
        private string[] _audioCueSheets;
        [SerializeField]
        private int _phasesCount = 3;

        public void Init()
        {
            string cueSheet;
            List<string> uniqueCueSheets = new List<string>();

            foreach (HaystackSettingsOrbData data in _orbs)
            {
                data.Init();
                // A phase count above 3 adds no new sheets, because the orb getter falls back to
                // the phase-one sheet.
                for (int i = 1; i <= _phasesCount; i++)
                {
                    cueSheet = data.GetAudioCueSheet(i);
                    if(cueSheet != null && cueSheet.Length > 0 && !uniqueCueSheets.Contains(cueSheet))
                    {
                        uniqueCueSheets.Add(cueSheet);
                    }
                }
            }

            _audioCueSheets = uniqueCueSheets.ToArray();
        }

        /// <summary>
        /// Marks every orb, not a subset; phases other than 1 and 2 change nothing.
        /// </summary>
        public void MarksAllOrbsAsPickedInPhase(int phase)
        {
            foreach (HaystackSettingsOrbData data in _orbs)
            {
                data.PickInPhase(phase);
            }
        }

        public HaystackSettingsOrbData[] Orbs { get { return _orbs; } }
        public string[] AudioCueSheets { get { return _audioCueSheets; } }

        public float AudioDurationForPhaseThree
        {
            get
            {
                float returnValue = 0f;

                foreach(HaystackSettingsOrbData data in _orbs)
                {
                    if(data.PickedForLastPhase)
                    {
                        returnValue += data.GetAudioDuration(3);
                    }
                }

                return returnValue;
            }
        }
    }
}
