/*
 * Shows a per-episode title card: an optional logo fading in and out, then the episode name and a
 * clock that flicker in with sound cues, tick once per real second, flicker out and destroy the
 * object. Enable starts the sequence; the logo tween's completion callback leads to
 * StartEpisodeTitleAndDateAnimation, which starts TimerCoroutine. The coroutine raises shouldCount
 * and waits, and Update clears it once the configured seconds have ticked.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class UIMainTitleManager : MonoBehaviour 
{
	private const string AUDIO_CUESHEET = "UI_CINEMATIC";
	private const string AUDIO_CUE_ON = "UI_Timestamp_On";
	private const string AUDIO_CUE_OFF = "UI_Timestamp_Off";

	/// <summary>
	/// Per-episode settings, chosen by casting currentEpisode to an index, so the episodes array
	/// must follow the enum order.
	/// </summary>
	[Serializable]
	public class Episode
	{
		public string title;
		public string localisationString;

		public bool isShowRepubliqueLogo = false;
		public float logoVisibleDuration = 6;
		public float timerVisibleDuration = 8;
	}

	public enum CurrentEpisode{
		EP1,
		EP2,
		EP3,
		EP4,
		EP5,
		Epilogue
	}

	public UIMainTitleManager.Episode[] episodes;
	public UIMainTitleManager.CurrentEpisode currentEpisode;

	[SerializeField] private UITexture titleLogo;
	[SerializeField] private UILabel episode = null;
	[SerializeField] private UILabel timer = null;

	/// <summary>
	/// Value shown in the timer label, advanced one second per tick by Update.
	/// </summary>
	private DateTime date;

	/// <summary>
	/// Set when this instance requests the cue sheet, so OnDestroy releases it only if it was
	/// requested.
	/// </summary>
	private bool didRequestCuesheets = false;

	private bool shouldCount = false;
	private float lastTime = 0.0f;
	private int timerCount = 0;

	/// <summary>
	/// Resets to the logo-only state on every enable, then branches on the episode's logo flag.
	/// </summary>
	private void OnEnable()
    {
        titleLogo.gameObject.SetActive(true);		
		episode.gameObject.SetActive(false);
		timer.gameObject.SetActive(false);

		if(UINetworkBar.Instance != null)
		{
			UINetworkBar.Instance.ParentToUI(transform);
		}

		if (episodes[(int)currentEpisode].isShowRepubliqueLogo)
		{
			StartRepubliqueLogoAnimation();
		}
		else
		{
			StartEpisodeTitleAndDateAnimation();
		}
    }	

	private void OnDisable()
	{
		// Restores the camera name label hidden when the clock appeared, in phone-view or gameplay
		// states.
		if(NetworkMode.Instance != null && UINetworkBar.Instance != null)
		{
			if(NetworkMode.Instance.ControlState == NetworkMode.UserControlState.PhoneView || NetworkMode.Instance.ControlState == NetworkMode.UserControlState.Gameplay)
			{
				UINetworkBar.Instance.CameraNameLabel.SetActive(true);
			}
		}

		StopAllCoroutines();
		shouldCount = false;
	}

	private void OnDestroy()
	{
		if (didRequestCuesheets) {
			CueSheetManager.ReleaseCueSheet(AUDIO_CUESHEET);
			didRequestCuesheets = false;
		}
	}

    private void StartRepubliqueLogoAnimation()
    {
        titleLogo.color = new Color(1, 1, 1, 0);

        iTween.ValueTo(gameObject, iTween.Hash("from", 0f,
                                               "to", 1f,
                                               "time", 1f,
                                               "onUpdate", "OnFadeLogo",
                                               "easetype", iTween.EaseType.linear));

        // The delay of logoVisibleDuration − 1 makes the fade-out end at logoVisibleDuration: with
        // 6 it runs from 5 s to 6 s, then hands over to the title and clock.
        iTween.ValueTo(gameObject, iTween.Hash("from", 1f,
                                               "to", 0f,
                                               "time", 1f,
			                                   "delay", episodes[(int)currentEpisode].logoVisibleDuration - 1,
                                               "onUpdate", "OnFadeLogo",
                                               "oncomplete", "StartEpisodeTitleAndDateAnimation",
                                               "easetype", iTween.EaseType.linear));
    }

    private void OnFadeLogo(float val)
    {
        titleLogo.color = new Color(1, 1, 1, val);
    }
	
    private void StartEpisodeTitleAndDateAnimation()
    {
		titleLogo.gameObject.SetActive(false);
		episode.gameObject.SetActive(true);
		timer.gameObject.SetActive(true);

		episode.text = HardcodedLocalizedTextManager.getLocalizedString(episodes[(int)(currentEpisode)].localisationString);
		// The clock starts five seconds before the hour given by episode index plus one, e.g. EP3
		// shows 02:59:55, in the culture's long time format.
		date = new DateTime(2014, 1, 1, (int)(currentEpisode)+1, 0, 0);
		date = date.AddSeconds(-5);
		timer.text = date.ToLongTimeString();

		if (!didRequestCuesheets)
		{
			CueSheetManager.RequestCueSheet(AUDIO_CUESHEET);
			didRequestCuesheets = true;
		}

		if(NetworkMode.Instance != null && UINetworkBar.Instance != null)
		{
			if(NetworkMode.Instance.ControlState == NetworkMode.UserControlState.PhoneView || NetworkMode.Instance.ControlState == NetworkMode.UserControlState.Gameplay)
			{
				UINetworkBar.Instance.CameraNameLabel.SetActive(false);
			}
		}

		StartCoroutine(TimerCoroutine());
    }

	/// <summary>
	/// Flickers both labels in 0.04 s steps with alternating on and off cues, waits while Update
	/// counts, flickers out, then destroys this object and unloads unused assets.
	/// </summary>
	private IEnumerator TimerCoroutine()
	{		
		SetAlpha(0);
		yield return new WaitForSeconds(0.04f);
		SetAlpha(0.4f);

		PlaySoundEffect(AUDIO_CUE_ON);

		yield return new WaitForSeconds(0.04f);
		SetAlpha(0);

		PlaySoundEffect(AUDIO_CUE_OFF);

		yield return new WaitForSeconds(0.04f);
		SetAlpha(0.6f);

		PlaySoundEffect(AUDIO_CUE_ON);

		yield return new WaitForSeconds(0.04f);
		SetAlpha(0);

		PlaySoundEffect(AUDIO_CUE_OFF);

		yield return new WaitForSeconds(0.04f);
		SetAlpha(0.8f);

		PlaySoundEffect(AUDIO_CUE_ON);

		yield return new WaitForSeconds(0.04f);
		SetAlpha(0);

		PlaySoundEffect(AUDIO_CUE_OFF);

		yield return new WaitForSeconds(0.04f);
		SetAlpha(1);

		PlaySoundEffect(AUDIO_CUE_ON);

		timerCount = 0;
		// A lastTime of 0 lets the first tick fire on the next frame once realtimeSinceStartup is
		// past one second.
		lastTime = 0;
		shouldCount = true;


		while(shouldCount)
		{
			yield return null;
		}

		SetAlpha(0.6f);

		PlaySoundEffect(AUDIO_CUE_OFF);

		yield return new WaitForSeconds(0.04f);
		SetAlpha(1);

		PlaySoundEffect(AUDIO_CUE_ON);

		yield return new WaitForSeconds(0.04f);
		SetAlpha(0.4f);

		PlaySoundEffect(AUDIO_CUE_OFF);

		yield return new WaitForSeconds(0.04f);
		SetAlpha(1);

		PlaySoundEffect(AUDIO_CUE_ON);

		yield return new WaitForSeconds(0.04f);
		SetAlpha(0.2f);

		PlaySoundEffect(AUDIO_CUE_OFF);

		yield return new WaitForSeconds(0.04f);
		SetAlpha(1);

		PlaySoundEffect(AUDIO_CUE_ON);

		yield return new WaitForSeconds(0.04f);
		SetAlpha(0);

		PlaySoundEffect(AUDIO_CUE_OFF);

		yield return new WaitForSeconds(0.04f);
		SetAlpha(1);

		PlaySoundEffect(AUDIO_CUE_ON);

		yield return new WaitForSeconds(0.04f);
		SetAlpha(0);

		PlaySoundEffect(AUDIO_CUE_OFF);

		Destroy (this.gameObject);
		Resources.UnloadUnusedAssets ();
	}
	
    private void Update()
    {
        if (shouldCount) {
           
            
            // Real time keeps the clock running at a zero time scale; at most one tick per frame,
            // so a long frame loses seconds rather than catching up.
            if (Time.realtimeSinceStartup - lastTime >= 1.0f) {
                
               
                date = date.AddSeconds(1);
                timer.text= date.ToLongTimeString();
                lastTime = Time.realtimeSinceStartup;
				timerCount++;
            }

			// The check follows the increment and uses >, so a duration of 8 stops after the ninth
			// tick.
			if(timerCount > episodes[(int)(currentEpisode)].timerVisibleDuration)
			{
				shouldCount = false;
			}
        }
    }

	private void SetAlpha(float alpha)
	{		
		episode.color = new Color(1,1,1, alpha);
		timer.color = new Color(1,1,1, alpha);
	}
	
	/// <summary>
	/// Pads single-digit values with a leading zero, e.g. 7 → "07", 12 → "12".
	/// </summary>
	private string fixTime(int num){
		if(num.ToString().Length == 1){
			return "0" + num;
		}else{
			return num.ToString();
		}
	}

	private void PlaySoundEffect(string cue)
	{
		AudioCuePlayer.PlayAudioCue(AUDIO_CUESHEET,cue, Vector3.zero, AudioCuePlayer.PlaySpeedMatch.AlwaysContinue);
	}
}
