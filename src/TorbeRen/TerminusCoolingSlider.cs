/*
 * Wraps one cooling slider. It exposes the slider's UI parts, turns the slider value into an
 * overheat output that can be inverted, and plays a looping engine cue. The cue's volume follows
 * the slider each frame. Outside gamepad mode it gives the slider's loop audio the focus cue as
 * its start sound.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TorbeRen
{
	public class TerminusCoolingSlider : MonoBehaviour
	{
		[SerializeField] private Slider slider;
		[SerializeField] Image sliderHandle;
		[SerializeField] Text sliderText;
		[SerializeField] UISliderLoop sliderAudio;
		[SerializeField] private string audioSheet = "UI_Haystack";
		[SerializeField] private string focusCue = "UI_Haystack_Focus";
		[SerializeField] string textId;
		[SerializeField] bool reverseOutput;
		//エンジン音
		[SerializeField] string loopCue;
		AudioCuePlayer loopPlayer;
		[SerializeField] private Vector2 volRange = new Vector2 (0f, 1.41f);

		public Slider Slider
		{
			get { return slider; }
		}

		public Image SliderHandle
		{
			get { return sliderHandle; }
		}

		public Text SliderText
		{
			get { return sliderText; }
		}

		public UISliderLoop SliderAudio
		{
			get { return sliderAudio; }
		}

		public string TextId
		{
			get { return textId; }
		}

		public bool ReverseOutput
		{
			get { return reverseOutput; }
		}

		public float OverheatOutput
		{
			// With reverseOutput a value of 0.2 gives 0.8, so a low slider means high heat.
			get { return reverseOutput ? 1f - slider.value : slider.value; }
		}

		protected float Volume
		{
			// With the default range 0..1.41, a slider halfway along gives volume 0.705.
			get { return Mathf.Lerp (volRange.x, volRange.y, slider.normalizedValue); }
		}
			
		void Start()
		{
			loopPlayer = AudioCuePlayer.PlayAudioCue (audioSheet, loopCue, transform.position, Volume, 0f);
			AudioCuePlayer.AddRef (loopPlayer);
			if (!InGameOptions.Instance.GamepadMode) {
				// Setting StartCueName rebuilds the loop audio's sound if it already exists.
				sliderAudio.StartCueName = focusCue;
			}
		}

		public void PlaySelectSound()
		{
			// Plays at volume 1 with the loop audio's current pitch, so the select sound follows
			// the slider position.
			AudioCuePlayer.PlayAudioCue (audioSheet, focusCue, transform.position, 1f, sliderAudio.Pitch);
		}

		void Update(){
			if(loopPlayer != null) loopPlayer.SetVolume (Volume);
		}

		void OnDisable(){
			AudioCuePlayer.StopAndRelease (ref loopPlayer);
			sliderAudio.enabled = false;
		}
	}
}
