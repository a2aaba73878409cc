/*
 * Checks Blending.BlendTo with 5: after 0.1 s the camera lies between its start and the target on
 * x. After 4 more s it is a child of the target, turned 180 degrees about y, and it stays on the
 * target when the target moves with no frame run, which comes from the parenting.
 */
using UnityEngine;
using Xunit;

public class BlendingTests
{
	public BlendingTests()
	{
		EngineLoop.Reset();
	}

	[Fact]
	public void BlendsOntoTheTargetThenFollowsItFacingBack()
	{
		GameObject target = new GameObject("Socket");
		target.transform.position = new Vector3(1f, 0f, 0f);
		GameObject camera = new GameObject("Camera");
		Blending blending = camera.AddComponent<Blending>();

		blending.BlendTo(target.transform, 5f);
		TestScene.Run(0.1f);
		float midway = camera.transform.position.x;
		TestScene.Run(4f);

		Assert.InRange(midway, 0.1f, 0.9f);
		Assert.Same(target.transform, camera.transform.parent);
		Assert.True(Quaternion.Angle(Quaternion.Euler(0f, 180f, 0f), camera.transform.localRotation) < 0.1f);
		target.transform.position = new Vector3(3f, 2f, 0f);
		Assert.True(Vector3.Distance(target.transform.position, camera.transform.position) < 0.001f);
	}
}
