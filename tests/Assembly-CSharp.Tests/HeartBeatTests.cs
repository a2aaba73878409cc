/*
 * Checks HeartBeat's looping pulse of the core's scale: starting at 2, it is about 3 after 3 s,
 * back at 2 after 6 s and about 3 again after 9 s, each value rounded to one decimal before it is
 * compared.
 */
using UnityEngine;
using Xunit;

public class HeartBeatTests
{
	public HeartBeatTests()
	{
		EngineLoop.Reset();
	}

	[Fact]
	public void PulsesTheCoreScaleUpAndBackInALoop()
	{
		GameObject go = new GameObject("Heart");
		go.SetActive(false);
		GameObject core = new GameObject("Core");
		core.transform.localScale = new Vector3(2f, 2f, 2f);
		ParticleSystem particles = go.AddComponent<ParticleSystem>();
		TorbeRen.HeartBeat heart = go.AddComponent<TorbeRen.HeartBeat>();
		TestScene.SetField(heart, "coreParticle", core.AddComponent<MeshFilter>());
		TestScene.SetField(heart, "coreObj", particles);
		go.SetActive(true);

		TestScene.Run(3f);
		Assert.Equal(3f, core.transform.localScale.x, 1);
		TestScene.Run(3f);
		Assert.Equal(2f, core.transform.localScale.x, 1);
		TestScene.Run(3f);
		Assert.Equal(3f, core.transform.localScale.x, 1);
	}
}
