/*
 * Stores one orb's audio settings for a phase: cue sheet and cue names, a duration, and an
 * optional text asset of spectrum values. Init parses that asset into rows of floats, one row per
 * line and one value per comma-separated cell. SpectrumData stays null until Init runs, and also
 * when no text asset is set.
 */
using System.Globalization;
using UnityEngine;

namespace TorbeRen
{
    [System.Serializable]
    public class HaystackSettingsOrbAudioData
    {
        [SerializeField]
        private string _cueSheet;
        [SerializeField]
        private string _cueName;
        [SerializeField]
        private TextAsset _spectrumData;
        [SerializeField]
        private float _spectrumDataDelay = 0.1f;
        [SerializeField]
        private float _audioDuration = 2f;

        /// <summary>
        /// Rows can have different lengths, since each line is split on its own.
        /// </summary>
        private float[][] _spectrum;

        public void Init()
        {
            if (_spectrumData != null)
            {
                // "\r\n", "\r" and "\n" each end one line, so CRLF text gives no extra rows.
                // For example, "1,2\r\n3,4" becomes [1,2], [3,4]; an empty line
                // parses to a single 0.
                string[] values = _spectrumData.text.Split(new string[] { "\r\n", "\r", "\n" }, System.StringSplitOptions.None);
                _spectrum = new float[values.Length][];
                float dummyValue = 0;
                for (int i = 0; i < values.Length; i++)
                {
                    // Splits on the comma character; a line without commas becomes a single-cell
                    // row.
                    string[] fftValues = values[i].Split(new char[] { "," [0] });
                    _spectrum[i] = new float[fftValues.Length];
                    for (int j = 0; j < fftValues.Length; j++)
                    {
                        // Parsing uses the invariant culture. A cell that does not parse becomes 0
                        // rather than failing.
                        if(float.TryParse(fftValues[j], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out dummyValue)) {
                            _spectrum[i][j] = dummyValue;
                        }
                        else
                        {
                            _spectrum[i][j] = 0f;
                        }
                    }
                }
            }
        }

        #region Getters
        public string CueSheet { get { return _cueSheet; } }
        public string CueName { get { return _cueName; } }
        public float[][] SpectrumData { get { return _spectrum; } }
        public float SpectrumDataDelay { get { return _spectrumDataDelay; } }
        public float AudioDuration { get { return _audioDuration; } }
        #endregion Getters
    }
}
