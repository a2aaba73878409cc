using Xunit;

public class CueSheetRequesterTests
{
	// Loads the sheet into the audio library the way the game's own requesters do.
	sealed class AtomCueSheetRequester : CueSheetRequester
	{
		public AtomCueSheetRequester(string sheet, bool requestNow) : base(sheet, requestNow) {}

		protected override bool RequestInternal()
		{
			CriAtom.AddCueSheet(Sheet, Sheet + ".acb", Sheet + ".awb", null);
			return true;
		}

		protected override bool ReleaseInternal()
		{
			CriAtom.RemoveCueSheet(Sheet);
			return true;
		}
	}

	[Fact]
	public void ReassignSwapsTheLoadedSheetAndDisposeUnloadsIt()
	{
		AtomCueSheetRequester requester = new AtomCueSheetRequester("Lobby", true);
		Assert.NotNull(CriAtom.GetAcb("Lobby"));

		requester.Reassign("Vault");
		Assert.Null(CriAtom.GetAcb("Lobby"));
		Assert.NotNull(CriAtom.GetAcb("Vault"));

		requester.Dispose();
		requester.Request();
		Assert.Null(CriAtom.GetAcb("Vault"));
	}
}
