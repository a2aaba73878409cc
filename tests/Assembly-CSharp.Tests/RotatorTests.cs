/*
 * Checks that Rotator turns a child of a parent tilted 90 degrees about X around world up, not
 * around its local axis.
 */
using UnityEngine;
using Xunit;

public class RotatorTests
{
	public RotatorTests()
	{
		EngineLoop.Reset();
	}

	[Fact]
	public void TurnsAboutTheWorldAxisAtItsSpeedPerSecond()
	{
		GameObject parent = new GameObject("Tilted");
		parent.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
		GameObject go = new GameObject("Fan");
		go.transform.parent = parent.transform;
		go.transform.localRotation = Quaternion.identity;
		Rotator rotator = go.AddComponent<Rotator>();
		TestScene.SetField(rotator, "_axis", Rotator.RotationAxis.Y);
		TestScene.SetField(rotator, "_angularSpeed", 90f);

		TestScene.Run(0.5f);

		// Half a second at 90 degrees per second gives 45 degrees. Pre-multiplying applies that
		// turn in world space on top of the parent's rotation.
		Quaternion expected = Quaternion.AngleAxis(45f, Vector3.up) * parent.transform.rotation;
		Assert.True(Quaternion.Angle(expected, go.transform.rotation) < 0.1f);
	}
}
