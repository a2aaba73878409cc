/*
 * Plays a dialog cue while driving spectrum bars, a seekbar and an optional photo display from the
 * playback position. SetUIReference must supply the spectrum frames, delay and cue names before
 * PlayAudio. The coroutine waits 0.1 seconds of real time, shows the visuals and replaces any
 * previous player with the new dialog. It samples once per frame while audio plays, then flattens
 * the bars, fills the seekbar, releases the player and raises OnSoundEnd. Disabling hides the
 * widgets and stops playback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

namespace TorbeRen
{
	public class UIAudioPlayer : MonoBehaviour
	{
		public event System.Action OnSoundEnd;

		[SerializeField]
		private Image[] graphObject;

		[SerializeField]
		private RectTransform spectrumUI;

		[SerializeField]
		private Slider seekbar;

		[SerializeField]
		private Image background;

		[SerializeField]
		private float graphMultiplier = 1.0f;

		private LocationUIAnimation _ui;

		private float[][] _spectrums;

		private string _cueSheet;

		private string _cueName;

		private float _specturmDelay = 0.1f;

		private AudioCuePlayer _player;

		private void OnEnable()
		{
			spectrumUI.gameObject.SetActive(true);
			seekbar.gameObject.SetActive(true);
		}

		private void OnDisable()
		{
			spectrumUI.gameObject.SetActive(false);
			seekbar.gameObject.SetActive(false);

            AudioCuePlayer.StopAndRelease(ref _player);
        }

		public void SetUIReference(LocationUIAnimation ui, float[][] spectrum, float spectrumDelay, string cueSheet, string cueName)
		{
			_ui = ui;
			_spectrums = spectrum;
			_specturmDelay = spectrumDelay;
			_cueSheet = cueSheet;
			_cueName = cueName;
		}

		public void PlayAudio()
		{
			StartCoroutine(PlaySoundCoroutine(_cueSheet, _cueName));
		}

		private void EnableUIElements()
		{
			background.enabled = true;
			for(int i = 0; i < graphObject.Length; i++){
				graphObject[i].enabled = true;
			}
		}

		private void SampleAnimation()
		{
			// Picks the spectrum frame by playback fraction: 50 frames at time 3000 of length 6000
			// gives ratio 0.5 and index 25, clamped to 0..49.
			int spectrumCount = _spectrums.Length;

			long aTime = _player.GetTime();

            float ratio = aTime/(float)_player.GetLength();

			int aIndex = Mathf.Clamp((int)(spectrumCount * ratio), 0, spectrumCount - 1);

			for(int i = 0; i < _spectrums[aIndex].Length; i++){
				// Each row entry indexes graphObject, so there must be at least as many bars as
				// values per row; a value of 5 with multiplier 1 gives height 22, capped at 80.
				graphObject[i].rectTransform.sizeDelta = new Vector2(8, Mathf.Min(_spectrums[aIndex][i]* 4 * graphMultiplier + 2, 80));
			}
			
			seekbar.value = ratio;

			if(_ui != null){
				_ui.ChangePhoto(aTime);
			}

		}

		private IEnumerator PlaySoundCoroutine(string sheet, string cue)
		{
			RealTimeCoroutineWaiter waiter = new RealTimeCoroutineWaiter();
			waiter.StartTimer(0.1f);

			while (waiter.Iterate()) // skip at first frame for avoiding deltaTime error
				yield return null;
			
			EnableUIElements();

            AudioCuePlayer.StopAndRelease(ref _player);
            _player = DialogManager.PlayDialog(sheet, cue, transform.position, AudioCuePlayer.PlaySpeedMatch.AlwaysContinue, DialogEngine.SubtitleDisplayOption.Standard, null);

            // Sampling only happens when the new player is referenced successfully; otherwise the
            // bars reset at once.
            if (AudioCuePlayer.AddRef(_player))
            {
                while (_player != null && _player.IsPlayingOrPreparing())
                {
                    SampleAnimation();
                    yield return 0;
				}
			}

			//clear
            for (int i = 0; i < graphObject.Length; i++)
            {
                graphObject[i].rectTransform.sizeDelta = new Vector2(8, 2);
            }			

			seekbar.value = 1;

			AudioCuePlayer.StopAndRelease(ref _player);

			if (OnSoundEnd != null)
				OnSoundEnd();

		}

		public float TotalAudioSec
		{
			get{
				// Estimated from frame count plus five frames of padding: 50 frames at 0.1 seconds
				// gives 5.5.
				return (_spectrums.Length + 5) * _specturmDelay;
			}
		}

	}
}
