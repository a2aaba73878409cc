/*
 * Runs an overheat panel whose level is the average output of its cooling sliders. The level shows
 * on 20 jittering meter bars and as the meter sound's volume. At 0.9 the panel locks the sliders,
 * plays the ending dialog and an alarm, shakes the sliders and pulses a red tint. Three seconds
 * later a command prompt with glitch appears. After the dialog ends the screen fades and the
 * terminus manager goes to phase 1. In gamepad mode the Y axis picks a slider and the X axis moves
 * it.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using Rewired;

namespace TorbeRen
{
	public class OverheatPanelUI : MonoBehaviour
	{
		/// <summary>
		/// Both fade colours share one red tint and differ only in alpha, so the fade runs from
		/// clear to opaque.
		/// </summary>
		public static readonly Color FADE_OUT_START_COLOR = new Color (0.4f, 0.1255f, 0.1255f, 0f);
		public static readonly Color FADE_OUT_END_COLOR = new Color (0.4f, 0.1255f, 0.1255f, 1f);
		/// <summary>
		/// meterNum is both the bar count and the vertical spacing between bars.
		/// </summary>
		const int meterNum = 20;
		const string tabAxis = "SelectY";
		const string slideAxis = "SelectX";
		const string audioSheet = "UI_Haystack";

		[SerializeField] Meter _meter;
		[SerializeField] private Color deselectColor;
		[SerializeField] Camera uiCamera;
		[SerializeField] Transform meterParent;
		[SerializeField] Transform commandPrompt;
		[SerializeField] GameObject gamepadControls;
		[SerializeField] Text titleText;
		[SerializeField] Text gamepadText;
		[SerializeField] string dialogSheet;
		[SerializeField] string introDialogCue;
		[SerializeField] string endingDialogCue;
		[SerializeField] TerminusCoolingSlider[] sliders;
		[SerializeField] Rewired.Player input;

		CueSheetRequester dialogSheetRequester;
		AudioCuePlayer dialogPlayer;
		AudioCuePlayer ambPlayer;
		AudioCuePlayer meterPlayer;
		AudioCuePlayer alarmPlayer;
		AudioCuePlayer cmdPlayer;
		bool isOverheat;
		int selectedSlider;
		Meter[] meters;
		float overheatFactor;
		CC_BrightnessContrastGamma brightnessContrastGamma;
		CC_Glitch glitch;
		float normalizedLevel;
		float visualLevel;

		/// <summary>
		/// Created in Awake so Start can request the dialog sheet before playing the intro line;
		/// OnDestroy disposes it.
		/// </summary>
		void Awake(){
			dialogSheetRequester = new DialogCueSheetRequester(dialogSheet, false);
		}

		void Start()
		{
			//Shaderを強制リアルタイム描画にする
			if (GlobalSingletonWrapper<ShaderRealTimeUpdater>.Instance == null) {
				GlobalSingletonWrapper<ShaderRealTimeUpdater>.CreateInstance ();
			}

			dialogSheetRequester.Request ();
			dialogPlayer = DialogManager.PlayDialog(dialogSheet, introDialogCue, Vector3.zero, AudioCuePlayer.PlaySpeedMatch.AlwaysContinue, DialogEngine.SubtitleDisplayOption.Standard);
			AudioCuePlayer.AddRef (dialogPlayer);

			brightnessContrastGamma = uiCamera.GetComponent<CC_BrightnessContrastGamma>();
			glitch = uiCamera.GetComponent<CC_Glitch>();

			brightnessContrastGamma.enabled = true;
			SetGlitchEnableState(false);

			meters = new Meter[meterNum];
			for (int i = 0; i < meterNum; i++) {
				Meter neoMeter = Instantiate (_meter);
				neoMeter.transform.SetParent (this.meterParent);
				neoMeter.transform.localScale = Vector3.one;
				// Bar 0 sits at y -200 and bar 19 at y 180, 20 units apart.
				neoMeter.transform.localPosition = new Vector3 (0f, (i * meterNum) - 200f, 0f);
				neoMeter.name = "meter" + i;
				// Every bar starts lit in its band colour; SetMeterCoroutine then turns bars above
				// the level to deadColor.
				neoMeter.SetColor (false, i);
				meters [i] = neoMeter;
			}
			// SetMeterCoroutine redraws the bars for the panel's whole life, while
			// OverheatCheckCoroutine waits for the threshold and then runs the ending sequence
			// once.
			StartCoroutine (SetMeterCoroutine ());
			StartCoroutine (OverheatCheckCoroutine ());

			if (InGameOptions.Instance.GamepadMode) {
				UpdateSelectedSlider ();
			}
	
			if (gamepadControls != null) {
				gamepadControls.SetActive (InGameOptions.Instance.GamepadMode);
			}

			if (titleText != null) {
				titleText.text = HardcodedLocalizedTextManager.getLocalizedString("OverheatPanelUI22274080");
			}

			if (gamepadText != null) {
				gamepadText.text = HardcodedLocalizedTextManager.getLocalizedString("OverheatPanelUI45136388");
			}

			for (int i = 0; i < sliders.Length; i++) {
				sliders [i].SliderText.text = HardcodedLocalizedTextManager.getLocalizedString (sliders [i].TextId, sliders [i].TextId);
			}

			ambPlayer = AudioCuePlayer.PlayAudioCue (audioSheet, "AMB_SFX_2D_Terminus", transform.position);
			// The meter loop starts at volume 0; Update sets its volume from the level every
			// frame.
			meterPlayer = AudioCuePlayer.PlayAudioCue (audioSheet, "UI_Haystack_Overheat", transform.position, 0f, 0f);
			AudioCuePlayer.AddRef (meterPlayer);
			AudioCuePlayer.AddRef (ambPlayer);
		}
			
		/// <summary>
		/// Every looping player is stopped, but the dialog player is only released.
		/// </summary>
		void OnDisable(){
			AudioCuePlayer.StopAndRelease (ref ambPlayer);
			AudioCuePlayer.StopAndRelease (ref meterPlayer);
			AudioCuePlayer.StopAndRelease (ref alarmPlayer);
			AudioCuePlayer.StopAndRelease (ref cmdPlayer);
			AudioCuePlayer.Release (ref dialogPlayer);
		}

		void OnDestroy() {
			this.dialogSheetRequester.Dispose ();
		}

		void Update()
		{
			if (InGameOptions.Instance.GamepadMode) {
				if (input == null) {
					// Until a player is found, the lookup is retried every frame.
					input = RewiredWrapper.Hope;
				}

				if (input != null) {
					// Positive SelectY moves to a lower index and negative to a higher one; the
					// bounds keep selectedSlider within 0..Length-1, and the else-if allows one
					// step per frame.
					if (input.RepeatingButtonPressEx (tabAxis) && selectedSlider > 0) {
						selectedSlider--;
						UpdateSelectedSlider (true);
					}
					else if (input.RepeatingNegativeButtonPressEx (tabAxis) && selectedSlider < sliders.Length - 1) {
						selectedSlider++;
						UpdateSelectedSlider (true);
					}

					Slider slider = sliders [selectedSlider].Slider;
					// 0.25 is a dead zone on the raw axis; full tilt moves 0.025 of the range per
					// frame, scaled by 1 - overheatFactor, so once overheatFactor reaches 1 the
					// stick does nothing.
					if (Mathf.Abs (input.GetAxisRaw (slideAxis)) > 0.25f) {
						float move = input.GetAxis (slideAxis) * 0.025f * (1f - overheatFactor);
						if (isOverheat == true) {
							// During overheat the clamp only lets the stick move in the direction
							// that raises OverheatOutput: down for reversed sliders, up otherwise.
							if (sliders [selectedSlider].ReverseOutput == true) move = Mathf.Clamp (move, -1f, 0f);
							else move = Mathf.Clamp (move, 0f, 1f);
						}
						slider.normalizedValue += move;
					}
				}
			}

			UpdateLevel ();

			if (meterPlayer != null) {
				// Volume runs from 0 at level 0 to 1.41 at level 1; level 0.5 gives 0.705.
				meterPlayer.SetVolume (Mathf.Lerp (min_meter_sound_level, max_meter_sound_level, normalizedLevel));
			}

			const float warmupDuration = 1.4f;
			if (isOverheat == true) {
				// After overheat the factor climbs from 0 to 1 over 1.4 seconds and holds, ramping
				// both the stick damping and the slider shaking.
				overheatFactor += (1f / warmupDuration) * Time.deltaTime;
				overheatFactor = Mathf.Clamp01 (overheatFactor);
			}
		}

		const float min_meter_sound_level = 0f;

		const float max_meter_sound_level = 1.41f;

		/// <summary>
		/// The selected handle takes normalColor and the rest pressedColor; only the selected
		/// slider's loop audio stays enabled.
		/// </summary>
		void UpdateSelectedSlider(bool playSound = false)
		{
			for (int i = 0; i < sliders.Length; i++) {
				ColorBlock color = sliders [i].Slider.colors;
				bool isSelected = i == selectedSlider;
				sliders [i].SliderHandle.color = isSelected ? color.normalColor : color.pressedColor;
				sliders [i].SliderAudio.enabled = isSelected;
			}

			if (playSound) {
				sliders [selectedSlider].PlaySelectSound ();
			}
		}

		void UpdateLevel()
		{
			// Once overheated, the level is pinned at 1 whatever the shaking sliders read.
			if (isOverheat == true) {
				normalizedLevel = 1f;
				return;
			}

			if (sliders.Length > 0) {
				float totalOverheat = 0f;
				for (int i = 0; i < sliders.Length; i++) {
					totalOverheat += sliders [i].OverheatOutput;
				}
				// The level is the mean OverheatOutput; outputs 0.8, 1 and 0.9 average 0.9, enough
				// to trigger overheat.
				normalizedLevel = totalOverheat / sliders.Length;
			}
			else {
				normalizedLevel = 0f;
			}
		}

		IEnumerator SetMeterCoroutine()
		{
			while (true) {
				// Example: level 0.5 gives 10, jittered to 8–11; bars whose index is at or above
				// visualLevel show deadColor. After overheat the range -3..0 keeps the top bars
				// flickering.
				visualLevel = normalizedLevel * meterNum;
				Vector2 range = isOverheat ? new Vector2 (-3f, 0f) : new Vector2 (-2f, 1f);
				visualLevel += Random.Range (range.x, range.y);
				for (int i = 0; i < meters.Length; i++) {
					meters [i].SetColor (visualLevel <= i, i);
				}
				// Redraws every 0.2 seconds at level 0 and every 0.25 seconds at level 1.
				yield return new WaitForSeconds(Mathf.Lerp(0.2f, 0.25f, normalizedLevel));
			}
		}

		IEnumerator OverheatCheckCoroutine()
		{
			while (normalizedLevel < 0.9f) {
				yield return null;
			}

			Overheat ();
			yield return new WaitForSeconds (3f);
			ShowCommandPromptWindow ();
			yield return new WaitForSeconds (3f);
			// Waits for the ending dialog to finish before the fade and the phase change.
			while (dialogPlayer != null && dialogPlayer.IsPlaying ()) {
				yield return null;
			}
			AudioCuePlayer.Release (ref dialogPlayer);
			ScreenColorFade.StartTotalFade (ScreenColorFade.Fade.DONT_CLEAR, FADE_OUT_START_COLOR, FADE_OUT_END_COLOR, 0.5f, ScreenColorFade.FadeType.TEXTURE);
			yield return new WaitForSeconds (0.5f);
			TerminusManager.Instance.GotoAndPlayPhase1 (false);
		}

		IEnumerator CrazySlidersCoroutine()
		{
			float updateRate = 1f / 45f;

			while (true) {
				yield return new WaitForSeconds (updateRate);

				for (int i = 0; i < sliders.Length; i++) {
					// The range -0.09..0.2 leans positive and is flipped for reversed sliders, so
					// on average the drift raises each OverheatOutput; it scales with the frame's
					// deltaTime and overheatFactor.
					sliders [i].Slider.normalizedValue += (sliders [i].ReverseOutput ? -1f : 1f) * Random.Range (-0.09f, 0.2f) * Time.deltaTime * overheatFactor;
				}
			}
		}

		void Overheat()
		{
			isOverheat = true;
			AudioCuePlayer.StopAndRelease (ref dialogPlayer);
			dialogPlayer = DialogManager.PlayDialog(dialogSheet, endingDialogCue, Vector3.zero, AudioCuePlayer.PlaySpeedMatch.AlwaysContinue, DialogEngine.SubtitleDisplayOption.Standard);
			AudioCuePlayer.AddRef (dialogPlayer);
			alarmPlayer = AudioCuePlayer.PlayAudioCue (audioSheet, "UI_Haystack_Alarm", transform.position);
			AudioCuePlayer.AddRef (alarmPlayer);

			for (int i = 0; i < sliders.Length; i++) {
				sliders [i].Slider.interactable = false;
			}
			StartCoroutine (CrazySlidersCoroutine ());

			StartRedAlert ();
		}

		void StartRedAlert(){
			const float alertTime = 0.5f;
			// The pingpong tween repeats every half second and is never stopped here.
			iTween.ValueTo (gameObject, iTween.Hash ("from", 0f, "to", 1f, "time", alertTime, "onUpdate", "OnAlertUpdate", "looptype", "pingpong", "easetype", iTween.EaseType.easeOutQuad));
		}

		void OnAlertUpdate( float val ){
			const float maxAmp = 0.4f;
			// val 0 gives a red coefficient of 0.4 and val 1 gives 0.
			brightnessContrastGamma.redCoeff = Mathf.Lerp (maxAmp, 0f, val);
		}

		void ShowCommandPromptWindow()
		{
			SetGlitchEnableState (true);
			commandPrompt.gameObject.SetActive (true);

			cmdPlayer = AudioCuePlayer.PlayAudioCue (audioSheet, "UI_Haystack_TextScroll", transform.position);
			AudioCuePlayer.AddRef (cmdPlayer);
		}

		void SetGlitchEnableState( bool enabled ){
			// Glitch turns on only when asked and when post-effect quality is above High.
			glitch.enabled = enabled && (int)Quality.PostEffects.EValue > (int)Quality.EPostEffects.High;
		}
	}
}	
