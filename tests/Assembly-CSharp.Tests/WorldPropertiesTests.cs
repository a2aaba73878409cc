/*
 * Checks the WorldProperties singleton: enabling registers Instance, the first frame pushes a
 * value to a shader global, and destroying clears Instance.
 */
using UnityEngine;
using Xunit;

public class WorldPropertiesTests
{
	public WorldPropertiesTests()
	{
		EngineLoop.Reset();
	}

	[Fact]
	public void AwakeRegistersTheInstanceStartPushesShaderGlobalsDestroyReleases()
	{
		GameObject go = new GameObject("WorldProperties");
		// Kept inactive so the field can be set before Awake runs on activation.
		go.SetActive(false);
		WorldProperties world = go.AddComponent<WorldProperties>();
		TestScene.SetField(world, "_HopeTetherDistance", 22);
		go.SetActive(true);

		Assert.Same(world, WorldProperties.Instance);
		EngineLoop.RunFrame(1f / 60f);
		Assert.Equal(22f, Shader.GetGlobalFloat("_HopeTetherDistance"));

		Object.Destroy(go);
		EngineLoop.RunFrame(1f / 60f);
		Assert.Null(WorldProperties.Instance);
	}
}
