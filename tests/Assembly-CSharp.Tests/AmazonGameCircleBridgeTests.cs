/*
 * Checks AmazonGameCircleBridge with no player signed in. InitAndWaitForReady is driven by hand
 * with MoveNext until it ends, capped at 1000 steps so that a wait that never ends fails the test
 * instead of hanging. The status is then Unavailable, a GameCircleManager exists, writes are
 * dropped, and reads give empty strings, no keys and zeros.
 */
using System.Collections;
using UnityEngine;
using Xunit;

public class AmazonGameCircleBridgeTests
{
	public AmazonGameCircleBridgeTests()
	{
		EngineLoop.Reset();
	}

	[Fact]
	public void WithNoPlayerSignedInTheCloudIsUnavailableAndStoresNothing()
	{
		IEnumerator init = AmazonGameCircleBridge.InitAndWaitForReady();
		int steps = 0;
		while (init.MoveNext())
			Assert.True(++steps < 1000);

		Assert.Equal(AmazonGameCircleBridge.EInitializationStatus.Unavailable, AmazonGameCircleBridge.InitializationStatus);
		Assert.NotNull(Object.FindObjectOfType<GameCircleManager>());
		AmazonGameCircleBridge.SetString("checkpoint", "vault");
		Assert.False(AmazonGameCircleBridge.HasKey("checkpoint"));
		Assert.Equal(string.Empty, AmazonGameCircleBridge.GetString("checkpoint"));
		Assert.Empty(AmazonGameCircleBridge.GetAllKeys());
	}

	[Fact]
	public void NumbersReadFromAnUnavailableCloudAreZero()
	{
		IEnumerator init = AmazonGameCircleBridge.InitAndWaitForReady();
		int steps = 0;
		while (init.MoveNext())
			Assert.True(++steps < 1000);

		Assert.Equal(0, AmazonGameCircleBridge.GetInt("level"));
		Assert.Equal(0f, AmazonGameCircleBridge.GetFloat("playTime"));
	}
}
