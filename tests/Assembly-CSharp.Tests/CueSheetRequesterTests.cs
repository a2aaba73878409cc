/*
 * Checks how cue sheets are counted: Lobby stays loaded while one of its two requesters holds it.
 * Reassign moves the second requester to Vault and unloads Lobby, and Request after Dispose is
 * expected to load nothing again.
 */
using UnityEngine;
using Xunit;

public class CueSheetRequesterTests
{
	public CueSheetRequesterTests()
	{
		EngineLoop.Reset();
	}

	[Fact]
	public void ASheetStaysLoadedUntilItsLastRequesterLetsGoAndReassignSwapsIt()
	{
		new GameObject("CriWare").AddComponent<CriWareInitializer>();
		AudioCueSheetRequester first = new AudioCueSheetRequester("Lobby", true);
		AudioCueSheetRequester second = new AudioCueSheetRequester("Lobby", true);

		first.Dispose();
		Assert.NotNull(CriAtom.GetAcb("Lobby"));

		second.Reassign("Vault");
		Assert.Null(CriAtom.GetAcb("Lobby"));
		Assert.NotNull(CriAtom.GetAcb("Vault"));

		second.Dispose();
		second.Request();
		Assert.Null(CriAtom.GetAcb("Vault"));
	}
}
