/*
 * Resets an attract-mode kiosk to its start scene after a stretch with no player input. Init reads
 * the scene name and timeout from a two-line text resource, then a coroutine switches counting on
 * unless the start scene is already loaded. Update grows the timer each frame, and touch, key or
 * controller activity zeroes it through Poke. Once the timer passes the timeout, TriggerReset runs
 * FadeAndLoad, which stops counting, optionally fades to black, saves prefs, loads the start scene
 * and clears the fade.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using System;

public class KioskPlaytimeManager : GlobalSingletonWrapper<KioskPlaytimeManager>
{
	[SerializeField] private string startScene = "PAX_Start_Screen";
	[SerializeField] private float inactivityTimeout = 300f;

	[SerializeField] private bool _isRunning;
	[SerializeField] private float _timer;
	private bool _hasTriggered;

	protected override string GetInstantiatedObjectName()
	{
		return "KioskPlaytimeManager";
	}

	protected override void Init()
	{
		_timer = 0;
		_isRunning = false;
		_hasTriggered = false;

		TextAsset paxSettings = Resources.Load<TextAsset>("KioskParams");
		if (paxSettings != null)
		{
			string[] lines = paxSettings.text.Split('\n');
			// The first line is the scene name, and the second is the timeout in seconds; trimming
			// '\r' handles files with CRLF line endings.
			startScene = lines[0].TrimEnd('\r');
			float.TryParse(lines[1], out inactivityTimeout);
			Resources.UnloadAsset(paxSettings);
		}

		StartCoroutine("OnLevelWasLoaded");
	}

	/// <summary>
	/// Setting this also stops the pending startup coroutine, so its delayed Counting = true cannot
	/// override a value set here.
	/// </summary>
	public bool Counting { get { return _isRunning; } set { _isRunning = value; _timer = 0; StopCoroutine("OnLevelWasLoaded"); } }

	public void Poke()
	{
		_timer = 0;
	}


	public void Update()
	{
		if (!_isRunning)
			return;

		_timer += RealTime.deltaTime;

		if (_timer > inactivityTimeout)
		{
			TriggerReset(true);
		}		
		else if (Input.touchCount > 0 || Input.anyKeyDown)
		{
			Poke();
		}
		else if (RewiredWrapper.Hope != null)
		{
			Rewired.Controller wtf = RewiredWrapper.Hope.controllers.GetLastActiveController();
			if(wtf != null)
			{
				// A controller counts as active if a button is held or its last activity falls
				// within one frame of now.
				if(wtf.GetAnyButton() || Mathf.Abs(wtf.GetLastTimeActive(false) - Rewired.ReInput.time.unscaledTime) <= Rewired.ReInput.time.unscaledDeltaTime)
				{
					Poke();
				}
			}
		}
	}

	public void TriggerReset(bool fade)
	{
		// The flag blocks a second reset while one is running, and the end of FadeAndLoad clears
		// it.
		if (!_hasTriggered)
		{
			_hasTriggered = true;
			StartCoroutine(FadeAndLoad(fade));
		}
	}

	IEnumerator FadeAndLoad(bool fade)
	{
		Counting = false;

		if (fade)
		{
			yield return null;

			float fadeTime = 2f;
			ScreenColorFade.StartTotalFade(ScreenColorFade.Fade.DONT_CLEAR, Color.black, fadeTime, ScreenColorFade.FadeType.STATIC);
			float timer = 0f;

			while (timer < fadeTime)
			{
				yield return null;
				timer += RealTime.deltaTime;
			}
		}

		iCloudPlayerPrefs.Synchronize();

		BusSnapshotLogic.SetSilent(true);

		LevelLoadMgr.LoadLevel(startScene, true);

		Resources.UnloadUnusedAssets();

		ScreenColorFade.StartTotalFade(ScreenColorFade.Fade.CLEAR_AFTER_FADE, Color.black, Color.clear, 0.1f, ScreenColorFade.FadeType.STATIC);

		_hasTriggered = false;
	}

	IEnumerator OnLevelWasLoaded()
	{
		// Counting stays off on the start screen; on any other scene it starts one frame later.
		if (Application.loadedLevelName != startScene)
		{
			yield return null;
			Counting = true;
		}
	}
}
