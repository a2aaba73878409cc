/*
 * A drone form of BioCam that supplies its own audio cue names and pitch and volume ranges, and
 * shows a UI object wired to the drone's animation sequencer when switched to. It lerps the
 * camera's jitter motion between minimum and maximum reference settings according to zoom.
 * Switching in starts a coroutine that plays a boot sound and then, after timed delays, starts a
 * HUD loop and a mechanical loop; the mechanical loop's pitch follows the sequencer's animation
 * speed each frame. Switching to another camera hides the UI, stops the loops and the sequence,
 * and resets jitter to its maximum.
 */
using System.Collections;
using UnityEngine;

namespace Drone {
    public class BioDrone : BioCam {
        [SerializeField]
        DroneAnimationSequencer _droneMoter = null;
        [SerializeField]
        private GameObject _uiObject;
        [SerializeField]
        private Reaktion.JitterMotion effectiveJitter;
        [SerializeField]
        private Reaktion.JitterMotion maxJitterReference;
        [SerializeField]
        private Reaktion.JitterMotion minJitterReference;

        private AudioCuePlayer _hudLoop;
        private AudioCuePlayer _mechLoop;
        private Coroutine _sfxRoutine;

        protected override string CameraCueSheetName { get { return "UI_DRONE"; } }
        protected override string CameraMoveStartAudioCue { get { return "UI_DroneCamera_StartLoop"; } }
        protected override string CameraMoveStopAudioCue { get { return "UI_DroneCamera_EndLoop"; } }
        protected override string CameraMoveLoopAudioCue { get { return "UI_DroneCamera_Loop"; } }
        protected override float MinPitchModifier { get { return 0; } }
        protected override float MaxPitchModifer { get { return 1000; } }
        protected override float MinVolumeModifier { get { return 0.6f; } }
        protected override float MaxVolumeModifier { get { return 1; } }

        public override void OnSwitchedTo(bool isManualSwitch) {
            base.OnSwitchedTo(isManualSwitch);

            if (_uiObject != null) {
                _uiObject.SetActive(true);

                IUAVUI IUAV = _uiObject.GetComponent<IUAVUI>();

                if (IUAV != null) {
                    IUAV.UavControl = _droneMoter;
                }
            }

            if (NetworkMode.Instance != null) {
                NetworkMode.Instance.SwitchToMode(NetworkMode.UserControlState.Gameplay);
            }

            // In gamepad mode the player's own control is ended and the input map named OMNI is
            // enabled.
            if (InGameOptions.Instance.GamepadMode) {
                Actor.GetPlayer().EndPlayerControl();
                RewiredWrapper.EnableMap("OMNI", true);
            }

            // Any earlier sequence and its loops are stopped before this reference is replaced, and
            // it is also stopped when switching to a different camera.
            if (_sfxRoutine != null) {
                StopCoroutine(_sfxRoutine);
            }
            AudioCuePlayer.StopAndRelease(ref _hudLoop);
            AudioCuePlayer.StopAndRelease(ref _mechLoop);
            // The coroutine reference is kept so that switching away or switching in again can
            // stop the running sequence.
            _sfxRoutine = StartCoroutine(SoundEffectsSequence());
        }

        public override void OnSwitchedFrom(bool toDifferent) {
            // UI, loops and sequence are only torn down when leaving for a different camera;
            // switching from this camera to itself keeps them.
            if (toDifferent) {
                if (_uiObject != null) {
                    _uiObject.SetActive(false);
                }

                AudioCuePlayer.StopAndRelease(ref _hudLoop);
                AudioCuePlayer.StopAndRelease(ref _mechLoop);

                StopCoroutine(_sfxRoutine);
            }

            if (maxJitterReference != null && minJitterReference != null && effectiveJitter != null) {
                // Jitter is set to the maximum (n = 1) on every switch away; UpdateJitter only
                // changes it again while this drone is the active camera.
                LerpJitter(1f);
            }

            base.OnSwitchedFrom(toDifferent);
        }

        protected override void OnDestroy() {
            base.OnDestroy();

            // The loops are released after the base teardown, covering destruction while the drone
            // is still active.
            AudioCuePlayer.StopAndRelease(ref _hudLoop);
            AudioCuePlayer.StopAndRelease(ref _mechLoop);
        }

        protected override void Update() {
            base.Update();

            UpdateJitter();

            if (_mechLoop != null) {
                _mechLoop.SetPitch(GetMechPitch());
            }

            // Checked every frame, so if the player regains gamepad control while the drone is in
            // use, it is ended again.
            if (InGameOptions.Instance.GamepadMode && Actor.GetPlayer().OverGamepadControl) {
                Actor.GetPlayer().EndPlayerControl();
            }
        }

        private void UpdateJitter() {
            // The lerp factor is one minus the zoom factor; a zoom factor of 0.25 gives n = 0.75,
            // which places the jitter three quarters of the way from the minimum to the maximum
            // settings.
            if (maxJitterReference != null && minJitterReference != null && effectiveJitter != null && BioCamManager.Instance.ActiveIBioCam == this) {
                var pErCam = MainCamera.Instance.SmoothPerspectiveZoom;
                if (pErCam != null) {
                    LerpJitter(1f - pErCam.GetZoomFactor());
                }
            }
        }

        private void LerpJitter(float n) {
            // Kind of hacky. Would prefer if we could reference the JitterMotion Transform directly, but you can't multiple Transform components onto the Camera, SIGH
            effectiveJitter.positionAmount = Mathf.Lerp(minJitterReference.positionAmount, maxJitterReference.positionAmount, n);
            effectiveJitter.positionComponents = Vector3.Lerp(minJitterReference.positionComponents, maxJitterReference.positionComponents, n);
            effectiveJitter.positionFrequency = Mathf.Lerp(minJitterReference.positionFrequency, maxJitterReference.positionFrequency, n);
            // Octave counts are integers, so the lerped value is rounded; with min 2, max 5 and n
            // = 0.5 the lerp gives 3.5, which rounds to 4.
            effectiveJitter.positionOctave = Mathf.RoundToInt(Mathf.Lerp(minJitterReference.positionOctave, maxJitterReference.positionOctave, n));
            effectiveJitter.rotationAmount = Mathf.Lerp(minJitterReference.rotationAmount, maxJitterReference.rotationAmount, n);
            effectiveJitter.rotationComponents = Vector3.Lerp(minJitterReference.rotationComponents, maxJitterReference.rotationComponents, n);
            effectiveJitter.rotationFrequency = Mathf.Lerp(minJitterReference.rotationFrequency, maxJitterReference.rotationFrequency, n);
            effectiveJitter.rotationOctave = Mathf.RoundToInt(Mathf.Lerp(minJitterReference.rotationOctave, maxJitterReference.rotationOctave, n));
        }

        private IEnumerator SoundEffectsSequence() {
            string sheet = "UI_DRONE";
            AudioCuePlayer.PlayAudioCue(sheet, "UI_Drone_BootUp", Vector3.zero, AudioCuePlayer.PlaySpeedMatch.AlwaysContinue);

            // One waiter serves both delays: 2.18 s before the HUD loop, then 2.30 s more before
            // the mechanical loop, about 4.48 s after switching in.
            RealTimeCoroutineWaiter w = new RealTimeCoroutineWaiter();
            w.StartTimer(2.18f);
            while (w.Iterate()) { yield return null; }
            _hudLoop = AudioCuePlayer.PlayAudioCue(sheet, "UI_Drone_HUD_ScreenLoop", Vector3.zero, AudioCuePlayer.PlaySpeedMatch.AlwaysContinue);
            // The extra reference on each stored loop is given up by the StopAndRelease calls made
            // on switching or destruction.
            AudioCuePlayer.AddRef(_hudLoop);
            AudioCuePlayer.PlayAudioCue(sheet, "UI_Drone_LoopStart", Vector3.zero, AudioCuePlayer.PlaySpeedMatch.AlwaysContinue);
            w.StartTimer(2.30f);
            while (w.Iterate()) { yield return null; }
            _mechLoop = AudioCuePlayer.PlayAudioCue(sheet, "UI_Drone_Loop", Vector3.zero, 1f, GetMechPitch(), AudioCuePlayer.PlaySpeedMatch.AlwaysContinue);
            AudioCuePlayer.AddRef(_mechLoop);
        }

        private float GetMechPitch() {
            float maxSpeed = 400;
            // Pitch is 400 times the absolute animation speed, capped by Lerp clamping t to [0,
            // 1]; a speed of -0.5 gives 200 and a speed of 2 gives 400.
            float val = Mathf.Lerp(0, maxSpeed, Mathf.Abs(_droneMoter != null ? _droneMoter.GetAnimationSpeed() : 0));
            return val;
        }
    }
}
