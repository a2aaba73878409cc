/*
 * Adds UIMainMenuIconAnimation beside a UISpriteAnimation and steps 0.05-second frames for 25
 * seconds, recording each namePrefix change and its time.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class UIMainMenuIconAnimationTests
{
	public UIMainMenuIconAnimationTests()
	{
		EngineLoop.Reset();
	}

	[Fact]
	public void AlternatesLongNormalSpellsWithShortTwistedOnes()
	{
		// A fixed seed makes the random intervals repeat between runs.
		Random.InitState(3);
		GameObject icon = new GameObject("Icon");
		UISpriteAnimation animation = icon.AddComponent<UISpriteAnimation>();
		icon.AddComponent<UIMainMenuIconAnimation>();

		List<string> prefixes = new List<string> { animation.namePrefix };
		// changedAt starts at 0, so its first gap is the length of the opening normal spell.
		List<float> changedAt = new List<float> { 0f };
		while (Time.time < 25f)
		{
			EngineLoop.RunFrame(0.05f);
			if (animation.namePrefix != prefixes[prefixes.Count - 1])
			{
				prefixes.Add(animation.namePrefix);
				changedAt.Add(Time.time);
			}
		}

		Assert.Equal("normal_", prefixes[0]);
		Assert.Equal("twisted_", prefixes[1]);
		Assert.Equal("normal_", prefixes[2]);
		Assert.InRange(changedAt[1] - changedAt[0], 3.9f, 10.1f);
		Assert.InRange(changedAt[2] - changedAt[1], 0.35f, 1.3f);
	}
}
