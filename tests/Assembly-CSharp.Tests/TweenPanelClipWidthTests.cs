/*
 * Runs TweenPanelClipWidth on a bare UIPanel through the frame loop and checks width and
 * clipOffset as the region widens and narrows with the left edge anchored.
 */
using UnityEngine;
using Xunit;

public class TweenPanelClipWidthTests
{
	public TweenPanelClipWidthTests()
	{
		EngineLoop.Reset();
	}

	[Fact]
	public void WidensTheClipRegionOverTheDurationKeepingTheLeftEdge()
	{
		GameObject go = new GameObject("ScrollPanel");
		UIPanel panel = go.AddComponent<UIPanel>();
		panel.baseClipRegion = new Vector4(0f, 0f, 10f, 50f);

		TweenPanelClipWidth tween = TweenPanelClipWidth.Begin(panel, 1f, 100f);
		tween.anchor = TweenPanelClipWidth.AnchorSide.Left;
		TestScene.Run(0.5f);

		// Halfway from 10 to 100 is 55, and an offset of (55 - 10) / 2 = 22.5 keeps the left edge
		// at -5.
		Assert.Equal(55f, panel.baseClipRegion.z, 1);
		Assert.Equal(22.5f, panel.clipOffset.x, 1);
		TestScene.Run(0.75f);
		Assert.Equal(100f, panel.baseClipRegion.z, 3);
		Assert.Equal(45f, panel.clipOffset.x, 3);
		Assert.False(tween.enabled);
	}

	[Fact]
	public void NarrowsTheClipRegionKeepingTheLeftEdge()
	{
		GameObject go = new GameObject("ScrollPanel");
		UIPanel panel = go.AddComponent<UIPanel>();
		panel.baseClipRegion = new Vector4(0f, 0f, 100f, 50f);

		TweenPanelClipWidth tween = TweenPanelClipWidth.Begin(panel, 1f, 10f);
		tween.anchor = TweenPanelClipWidth.AnchorSide.Left;
		TestScene.Run(1.25f);

		Assert.Equal(10f, panel.baseClipRegion.z, 3);
		// The clip x is 0, so this is the left edge, which stays at -100 / 2 = -50.
		Assert.Equal(-50f, panel.clipOffset.x - panel.baseClipRegion.z / 2f, 3);
	}
}
