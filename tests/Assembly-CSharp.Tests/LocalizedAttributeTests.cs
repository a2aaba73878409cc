using Xunit;

public class LocalizedAttributeTests
{
	public class Dialog
	{
		[Localized("TestDialog1")] public string title = "unset";
		[Localized("TestDialog404")] public string missing = "unset";
		public string plain = "unset";
	}

	[Fact]
	public void FillsMarkedStringsFromTheHardcodedStringsDatabase()
	{
		LocalizationManager.SetCurrentLanguage(LocalizationManager.Languages.English);
		Dialog dialog = new Dialog();

		LocalizedAttribute.LocalizeStrings(dialog);

		Assert.Equal("First line\nsecond \"line\"", dialog.title);
		Assert.Equal("LOCALIZED NOT FOUND", dialog.missing);
		Assert.Equal("unset", dialog.plain);
	}
}
