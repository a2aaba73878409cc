/*
 * Checks ObbMounter with no Java side behind it: mounts and unmounts return false, both mounts
 * share one Unity proxy according to the debug info, and the same instance is still there after a
 * scene load.
 */
using ObbUtil;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class ObbMounterTests
{
	public ObbMounterTests()
	{
		EngineLoop.Reset();
	}

	[Fact]
	public void WithoutTheJavaSideMountsFailAndTheirProxyIsReused()
	{
		ObbMounter mounter = ObbMounter.Instance;

		Assert.False(mounter.MountObb("/sdcard/main.obb", null, (path, state) => { }));
		Assert.False(mounter.MountObb("/sdcard/patch.obb", null, (path, state) => { }));
		Assert.False(mounter.UnmountObb("/sdcard/main.obb", false, (path, state) => { }));

		Assert.StartsWith("Unity proxies: 1.", mounter.GetDebugInfo());
		SceneManager.LoadScene("Menu");
		EngineLoop.RunFrame(1f / 60f);
		Assert.Same(mounter, ObbMounter.Instance);
	}
}
