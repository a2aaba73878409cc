/*
 * Plays the center icon with the time scale at zero and checks, across 0.75 seconds of frames,
 * that it scales from 0.75 to 1, fades and then deactivates its object.
 */
using UnityEngine;
using Xunit;

public class UINetworkCenterIconTests
{
	public UINetworkCenterIconTests()
	{
		EngineLoop.Reset();
	}

	[Fact]
	public void PopsAndFadesTheIconEvenWhilePausedThenHidesIt()
	{
		GameObject go = new GameObject("CenterIcon");
		UIPanel panel = go.AddComponent<UIPanel>();
		GameObject child = new GameObject("Icon");
		child.transform.parent = go.transform;
		UINetworkCenterIcon centerIcon = go.AddComponent<UINetworkCenterIcon>();
		// The private icon field is set by reflection, as the scene's inspector would set it.
		TestScene.SetField(centerIcon, "icon", child.AddComponent<UISprite>());
		Time.timeScale = 0f;

		centerIcon.Play("icon_hack");
		Assert.Equal("icon_hack", child.GetComponent<UISprite>().spriteName);
		Assert.Equal(0.75f, go.transform.localScale.x, 3);
		TestScene.Run(0.25f);
		Assert.InRange(go.transform.localScale.x, 0.8f, 0.99f);
		Assert.True(panel.alpha > 0.5f);
		TestScene.Run(0.5f);

		Assert.Equal(1f, go.transform.localScale.x, 3);
		Assert.True(panel.alpha < 0.5f);
		Assert.False(go.activeSelf);
	}
}
