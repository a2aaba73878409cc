/*
 * Checks Pendulum with its default settings: after 0.25 s it leans 30 degrees about z, and after
 * 0.5 s it is upright again, each within half a degree.
 */
using UnityEngine;
using Xunit;

public class PendulumTests
{
	public PendulumTests()
	{
		EngineLoop.Reset();
	}

	[Fact]
	public void SwingsToItsAmplitudeAtAQuarterPeriodAndBackAtHalf()
	{
		GameObject go = new GameObject("Lamp");
		go.AddComponent<Pendulum>();

		TestScene.Run(0.25f);
		Assert.True(Quaternion.Angle(Quaternion.Euler(0f, 0f, 30f), go.transform.localRotation) < 0.5f);

		TestScene.Run(0.25f);
		Assert.True(Quaternion.Angle(Quaternion.identity, go.transform.localRotation) < 0.5f);
	}
}
