/*
 * Enables a menu carrying UIMainMenuGameobjectFlashOn and samples its target each frame for one
 * second, recording only changes of activeSelf to check the hide, the delay and an on-off-on
 * flicker.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class UIMainMenuGameobjectFlashOnTests
{
	public UIMainMenuGameobjectFlashOnTests()
	{
		EngineLoop.Reset();
	}

	[Fact]
	public void EnablingHidesTheTargetThenFlickersItOnAfterItsDelay()
	{
		GameObject target = new GameObject("Logo");
		GameObject menu = new GameObject("Menu");
		// Adding the component while the menu is inactive makes the later SetActive(true) the
		// enable under test.
		menu.SetActive(false);
		UIMainMenuGameobjectFlashOn flash = menu.AddComponent<UIMainMenuGameobjectFlashOn>();
		flash.ThingsToFlashOn = new[] { new UIMainMenuGameobjectFlashOn.FlashTarget { target = target, delay = 0.5f } };

		menu.SetActive(true);
		List<bool> states = new List<bool> { target.activeSelf };
		float hiddenFor = 0f;
		for (int frame = 0; frame < 64; frame++)
		{
			EngineLoop.RunFrame(1f / 64f);
			if (target.activeSelf != states[states.Count - 1])
				states.Add(target.activeSelf);
			// Until the first change, hiddenFor holds the time of the latest frame on which the
			// target was still hidden.
			if (states.Count == 1)
				hiddenFor = Time.time;
		}

		Assert.Equal(new[] { false, true, false, true }, states);
		Assert.True(hiddenFor >= 0.55f);
	}
}
