/*
 * Runs a gamepad-driven start screen with three states. Confirm on the splash fades to the button
 * graphic. Confirm there fades to black and loads nextScene, and Cancel returns to the splash.
 * Start sets up the app controller and input, hides the button graphic and resets the time scale
 * to 1. Update reads buttons for the current state, and SwitchToState restarts the Transition
 * coroutine, which cross-fades the two panels.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PlatformVersioningSystem;
using Rewired;

public class UIPAXStartScreen : Singleton<UIPAXStartScreen>
{
	public enum State
	{
		StartSplash,
		ButtonGraphic,
		LoadGame
	}

	[SerializeField] private string nextScene = "m20_living_quarters_introCinematic_master";
	[SerializeField] private float TRANSITIONTIME = 0.5f;

	[SerializeField] private UIPanel startScreen;
	[SerializeField] private UIPanel buttonGraphic;

	private State state;

	private Player input;

	private void Start ()
	{
		GlobalAppController.CreateInstance();

		BusSnapshotLogic.SetSilent(false);

		RewiredWrapper.Init();

		if (RewiredWrapper.Instance != null)
		{
			input = RewiredWrapper.Hope;
		}

		TweenAlpha.Begin(buttonGraphic.gameObject, 0.1f, 0.0f);
		Time.timeScale = 1f;
	}

	private void Update ()
	{
		switch(state)
		{
		case State.StartSplash:
			if (input.GetButtonDown("Confirm"))
				SwitchToState(State.ButtonGraphic);
			break;
		case State.ButtonGraphic:
			if (input.GetButtonDown("Confirm"))
				SwitchToState(State.LoadGame);
			if (input.GetButtonDown("Cancel"))
				SwitchToState(State.StartSplash);
			break;
		case State.LoadGame:
			// LoadGame ignores input so a second Confirm cannot restart the fade and load.
			break;
		}
	}

	public void SwitchToState(State toState)
	{
		// The running Transition is stopped first so two fades never overlap; stopping by name
		// works because the coroutine is also started by name.
		StopCoroutine("Transition");
		state = toState;
		StartCoroutine("Transition", toState);
	}

	IEnumerator Transition(State toState)
	{
		switch (toState)
		{
		case State.StartSplash:
			ScreenColorFade.ClearFade(TRANSITIONTIME);
			// Durations scale with current alpha so a partly faded panel finishes proportionally,
			// e.g. alpha 0.4 with 0.5 s takes 0.2 s.
			TweenAlpha.Begin(buttonGraphic.gameObject, TRANSITIONTIME * buttonGraphic.alpha, 0.0f);
			yield return new WaitForSeconds(TRANSITIONTIME * buttonGraphic.alpha);
			TweenAlpha.Begin(startScreen.gameObject, TRANSITIONTIME * (1.0f - startScreen.alpha), 1.0f);
			break;

		case State.ButtonGraphic:
			TweenAlpha.Begin(startScreen.gameObject, TRANSITIONTIME * startScreen.alpha, 0.0f);
			yield return new WaitForSeconds(TRANSITIONTIME * startScreen.alpha);
			TweenAlpha.Begin(buttonGraphic.gameObject, TRANSITIONTIME * (1.0f - buttonGraphic.alpha), 1.0f);
			break;
		
		case State.LoadGame:
			ScreenColorFade.StartTotalFade(ScreenColorFade.Fade.DONT_CLEAR, Color.clear, Color.black, TRANSITIONTIME);

			// Need to wait for 2 render frames before we actually start begin fading.
			yield return null;
			yield return null;
			yield return new WaitForSeconds(TRANSITIONTIME);
			LevelLoadMgr.LoadLevel(nextScene);
			break;
		}
	}
}
