/*
 * Starts two unzips, finds the ZipListener object after a scene load and a frame, and sends it
 * replies to check that each reply runs the callback of the archive it names.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class ZipUtilTests
{
	public ZipUtilTests()
	{
		EngineLoop.Reset();
	}

	[Fact]
	public void NativeReplyToTheListenerRunsTheMatchingCallback()
	{
		string done = null;
		string failed = null;
		ZipUtil.UnzipAsync("/data/a.zip", "/data/a", () => done = "a", () => failed = "a");
		ZipUtil.UnzipAsync("/data/b.zip", "/data/b", () => done = "b", () => failed = "b");
		SceneManager.LoadScene("Menu");
		EngineLoop.RunFrame(1f / 60f);

		GameObject listener = GameObject.Find("ZipListener");
		listener.SendMessage("UnzipEnded", "/data/b.zip");
		listener.SendMessage("UnzipError", "/data/a.zip");
		// A reply for an archive with no pending unzip changes neither result.
		listener.SendMessage("UnzipEnded", "/data/unknown.zip");

		Assert.Equal("b", done);
		Assert.Equal("a", failed);
	}
}
