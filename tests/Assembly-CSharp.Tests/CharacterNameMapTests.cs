/*
 * Checks CharacterNameMap after InitializeMaps: speaker names map to characters, characters map
 * back to XML names, and speaker ids map to subtitle colours. Lower-case "data broker" does not
 * match and yields Hope, and an unknown speaker gets E30000.
 */
using Xunit;

public class CharacterNameMapTests
{
	[Fact]
	public void MapsDialogSpeakerNamesToCharactersAndSubtitleColours()
	{
		CharacterNameMap.InitializeMaps();

		Assert.Equal(CharacterNameMap.Character.DataBroker, CharacterNameMap.GetCharacter("Data Broker"));
		Assert.Equal("Prizrak Looter #1", CharacterNameMap.GetXMLName(CharacterNameMap.Character.PrizrakLooter1));
		Assert.Equal("9A2FFE", CharacterNameMap.GetCharacterSubtitleColor("390"));
		Assert.Equal("1E90FF", CharacterNameMap.GetCharacterSubtitleColor("390-A"));
		Assert.Equal(CharacterNameMap.Character.Hope, CharacterNameMap.GetCharacter("data broker"));
		Assert.Equal("E30000", CharacterNameMap.GetCharacterSubtitleColor("Nobody"));
	}
}
