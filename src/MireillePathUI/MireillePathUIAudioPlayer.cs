/*
 * Plays a narrator's dialog and the interface's sound effects from named cue sheets, holding both
 * sheets for as long as this object lives. Dialog cue names are built from a shared prefix, the
 * character name and a suffix, and they are played only if the cue exists. Callers can defer work
 * until the narrator stops talking, which is also how a canvas group stays hidden until speech
 * ends. The two text scrub players keep an added reference so they can be stopped and released on
 * replay or on destruction.
 */
using UnityEngine;
using System;
using System.Collections;

namespace MireillePathUI {

    public class MireillePathUIAudioPlayer : MonoBehaviour {

        [SerializeField]
        string _cueSheet;

        [SerializeField]
        string _characterName;

        [SerializeField]
        string _database;

        [SerializeField]
        Voice _narratorVoice;

        public AudioCuePlayer loopAmbience;
        public AudioCuePlayer textScrubLoop;
        public AudioCuePlayer epicTextScrubLoop;

        public bool IsTalking {
            get { return _narratorVoice.IsTalking; }
        }

        /// <summary>
        /// Requests the dialog sheet and the shared effects sheet. OnDestroy releases the same two,
        /// so requests and releases stay balanced.
        /// </summary>
        void Awake() {
            DialogManager.RequestCueSheet(_cueSheet);
            CueSheetManager.RequestCueSheet(SoundEffects.UIMireillePathSFXCueSheet);
        }

        void OnDestroy() {
            DialogManager.ReleaseCueSheet(_cueSheet);
            CueSheetManager.ReleaseCueSheet(SoundEffects.UIMireillePathSFXCueSheet);

            // Stops the scrub and ambience players still held, so none keeps playing after this
            // object is gone.
            ReleaseTextScrubLoop();
            ReleaseEpicTextScrubLoop();
            AudioCuePlayer.StopAndRelease(ref loopAmbience);
        }

        public void PlayDialog(string cueSuffix, bool forcePlay = true) {
            string cue = GetFullCueName(cueSuffix);
            if (DialogManager.DoesCueExist(_cueSheet, cue)) {
                _narratorVoice.PlayDialog(_cueSheet, cue, forcePlay);
            }
        }

        public void EnqueueDialog(string cueSuffix) {
            string cue = GetFullCueName(cueSuffix);
            if (DialogManager.DoesCueExist(_cueSheet, cue)) {
                _narratorVoice.EnqueueDialog(_cueSheet, cue);
            }
        }

        public bool DoesCueExist(string cueSuffix) {
            string cue = GetFullCueName(cueSuffix);
            return (DialogManager.DoesCueExist(_cueSheet, cue));
        }

        /// <summary>
        /// With a character name of Name and the suffix "_Login", this returns
        /// "VO_EP4_Mireille_Wild_Name_Login".
        /// </summary>
        public string GetFullCueName(string cueSuffix) {
            return Dialog.CUE_PREFIX + _characterName + cueSuffix;
        }

        public void CallWhenDoneTalking(Action function, float timePadding = 0f) {
            StartCoroutine(CallWhenDoneTalkingCoroutine(function, timePadding));
        }

        /// <summary>
        /// Polls once per frame until the narrator stops, then waits the padding in unscaled time
        /// before invoking the callback. If this object is destroyed first, the coroutine stops and
        /// the callback never runs.
        /// </summary>
        IEnumerator CallWhenDoneTalkingCoroutine(Action function, float timePadding = 0f) {
            while (IsTalking) {
                yield return null;
            }
            yield return StartCoroutine(CoroutineUtil.WaitForSecondsUnscaled(timePadding));
            if (function != null) {
                function();
            }
        }

        public void DisableGroup_FadeInAfterTalking(CanvasGroup group) {
            DisableGroup_FadeInAfterTalking(group, group.GetComponent<UguiFadeAnimation>());
        }

        /// <summary>
        /// Hides and locks the group at once and clears the fade delay, so the fade starts as soon
        /// as speech ends, since the padding passed is zero.
        /// </summary>
        public void DisableGroup_FadeInAfterTalking(CanvasGroup group, UguiFadeAnimation fadeAnimation) {
            group.interactable = false;
            group.alpha = 0f;
            fadeAnimation.Delay = 0f;
            CallWhenDoneTalking(() => FadeInAndEnableGroup(group, fadeAnimation), 0f);
        }

        private void FadeInAndEnableGroup(CanvasGroup group, UguiFadeAnimation fadeAnimation) {
            group.interactable = true;
            fadeAnimation.StartFade();
        }

        /// <summary>
        /// Effects play at the world origin from the shared effects sheet. The returned player is
        /// kept only by the scrub methods below.
        /// </summary>
        public AudioCuePlayer PlaySoundEffect(string audioCue) {
            return AudioCuePlayer.PlayAudioCue(SoundEffects.UIMireillePathSFXCueSheet, audioCue, Vector3.zero, AudioCuePlayer.PlaySpeedMatch.AlwaysContinue);
        }

        public void PlayHackBoxZoomSfx() {
            PlaySoundEffect(SoundEffects.HACKBOX_SFX);
        }

        public void PlayNoDataOnSfx() {
            PlaySoundEffect(SoundEffects.NO_DATA_ON_SFX);
        }

        public void PlayNoDataOffSfx() {
            PlaySoundEffect(SoundEffects.NO_DATA_OFF_SFX);
        }

        /// <summary>
        /// Releases any earlier epic scrub first so a replay doesn't leave the old player running.
        /// It then adds a reference that ReleaseEpicTextScrubLoop later drops.
        /// </summary>
        public void PlayEpicTextScrub() {
            ReleaseEpicTextScrubLoop();
            epicTextScrubLoop = PlaySoundEffect(SoundEffects.EPIC_TEXT_SCRUB_SFX);
            AudioCuePlayer.AddRef(epicTextScrubLoop);
        }

        public void ReleaseEpicTextScrubLoop() {
            AudioCuePlayer.StopAndRelease(ref epicTextScrubLoop);
        }

        public void PlaySingleTextScrub() {
            ReleaseTextScrubLoop();
            textScrubLoop = PlaySoundEffect(SoundEffects.TEXT_SCRUB_SFX);
            AudioCuePlayer.AddRef(textScrubLoop);
        }

        public void ReleaseTextScrubLoop() {
            AudioCuePlayer.StopAndRelease(ref textScrubLoop);
        }

        /// <summary>
        /// The startup cue is chosen per database by appending the database name to the startup
        /// prefix.
        /// </summary>
        public void PlayStartupSfx() {
            PlaySoundEffect(SoundEffects.STARTUP_PREFIX_SFX + _database);
        }

        public void PlayClickSfx() {
            PlaySoundEffect(SoundEffects.CLICK_SFX);
        }

    }

}
