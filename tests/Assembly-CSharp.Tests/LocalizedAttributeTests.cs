/*
 * GetLocalizedNames is expected to look up each Localized key in English and to keep the member's
 * own name when the key is absent or the member has no attribute.
 */
using Xunit;

public class LocalizedAttributeTests
{
	enum Label
	{
		[Localized("TestDialog1")] Title,
		[Localized("TestDialog404")] Missing,
		Plain
	}

	[Fact]
	public void EnumNamesAreLocalizedFromTheHardcodedStringsDatabaseOrKeptAsTheyAre()
	{
		LocalizationManager.SetCurrentLanguage(LocalizationManager.Languages.English);

		Assert.Equal(new[] { "First line\nsecond \"line\"", "Missing", "Plain" }, EnumExtensions.GetLocalizedNames(typeof(Label)));
	}
}
