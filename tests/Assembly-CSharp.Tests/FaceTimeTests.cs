/*
 * Checks that FaceTime, run for a tenth of a second on a four-UV mesh, maps its frame to the
 * sheet's top row: y from 0.875 to 1, one eighth wide.
 */
using UnityEngine;
using Xunit;

public class FaceTimeTests
{
	public FaceTimeTests()
	{
		EngineLoop.Reset();
	}

	[Fact]
	public void TheFirstFramesShowTheTopRowOfTheSheet()
	{
		GameObject screen = new GameObject("Screen");
		MeshFilter surface = screen.AddComponent<MeshFilter>();
		surface.mesh = new Mesh();
		surface.mesh.uv = new Vector2[4];
		FaceTime faceTime = screen.AddComponent<FaceTime>();
		faceTime.animatedSurface = surface;
		faceTime.cameraLocation = new GameObject("Camera").transform;

		// A few frames in, the sheet is still in its top row of 8.
		TestScene.Run(0.1f);

		Vector2[] uv = surface.mesh.uv;
		Assert.Equal(0.875f, uv[0].y);
		Assert.Equal(1f, uv[2].y);
		Assert.Equal(0.125f, uv[2].x - uv[0].x);
	}
}
