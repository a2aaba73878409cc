using System;
using System.Collections;
using UnityEngine;

namespace TorbeRen
{
    /// <summary>
    /// Runs the terminus: phase 1 and phase 2 go on once enough orbs were tapped, phase 3 is the
    /// globe. Every change of phase is told, with the music and ambience of the new phase.
    /// </summary>
    public class TerminusManager : Singleton<TerminusManager>
    {
        public static event Action<int> OnChangePhase;

        [SerializeField]
        private HaystackSettings settings = null;
        [SerializeField]
        private OrbSpawner phaseOneSpawner = null;
        [SerializeField]
        private OrbSpawnerPhaseTwo phaseTwoSpawner = null;
        [SerializeField]
        private Phase3Manager phaseThree = null;
        [SerializeField]
        private float fadeTime = 0.5f;
        [SerializeField]
        private float globeFadeDelay = 0f;
        [SerializeField]
        private float globeFadeTime = 1f;

        private int currentPhase;

        public int CurrentPhase
        {
            get { return currentPhase; }
        }

        void Start()
        {
            if (settings != null)
            {
                settings.Init();
                if (HaystackAudioManager.Instance != null)
                {
                    HaystackAudioManager.Instance.Init(settings.AudioCueSheets);
                }
            }
        }

        void Update()
        {
            if (currentPhase == 1 && phaseOneSpawner != null && phaseOneSpawner.TappedOrbNumer >= phaseOneSpawner.OrbsPickedToProceed)
            {
                ChangePhase(2);
            }
            else if (currentPhase == 2 && phaseTwoSpawner != null && phaseTwoSpawner.TappedOrbNumer >= phaseTwoSpawner.OrbsPickedToProceed)
            {
                ChangePhase(3);
            }
        }

        /// <summary>
        /// Starts phase 1, fading the screen out first when asked, and clears the fade.
        /// </summary>
        public void GotoAndPlayPhase1(bool fadeOutFirst)
        {
            StartCoroutine(PlayPhase1(fadeOutFirst));
        }

        private IEnumerator PlayPhase1(bool fadeOutFirst)
        {
            if (fadeOutFirst)
            {
                ScreenColorFade.StartTotalFade(ScreenColorFade.Fade.DONT_CLEAR, Color.clear, Color.black, fadeTime);
                yield return new WaitForSeconds(fadeTime);
            }
            ChangePhase(1);
            ScreenColorFade.ClearFade(fadeTime);
        }

        /// <summary>
        /// Skips the phase being played; the orbs of the phase skipped count as picked when asked.
        /// True when it was the last phase, which then finishes.
        /// </summary>
        public bool OnSkipPhase(bool markOrbsAsPicked)
        {
            if (currentPhase >= 3)
            {
                if (phaseThree != null)
                {
                    phaseThree.Finish();
                }
                return true;
            }

            if (markOrbsAsPicked && settings != null)
            {
                settings.MarksAllOrbsAsPickedInPhase(currentPhase);
            }
            ChangePhase(currentPhase + 1);
            return false;
        }

        private void ChangePhase(int phase)
        {
            currentPhase = phase;

            if (HaystackAudioManager.Instance != null)
            {
                HaystackAudioManager.Instance.UpdateMusic(phase);
                HaystackAudioManager.Instance.UpdateAmbience(phase);
            }

            if (phase == 3)
            {
                if (GlobeManager.Instance != null)
                {
                    GlobeManager.Instance.SetActive(globeFadeDelay, globeFadeTime);
                }
                if (phaseThree != null)
                {
                    phaseThree.Begin();
                }
            }

            if (OnChangePhase != null)
            {
                OnChangePhase(phase);
            }
        }
    }
}
