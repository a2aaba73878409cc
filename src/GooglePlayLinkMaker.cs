/*
 * Turns internal cartridge and book IDs into Google Play store page addresses. Two private switch
 * tables map an ID to a store identifier: cartridges map to an Android package name, and books map
 * to a store book ID. The public Try methods call the matching table. On a hit they append that
 * identifier to the app-details or book-details address. On a miss they return false with an empty
 * string, so callers must check the bool before using the output. Every member is static, so no
 * component instance is needed to use them.
 */
using UnityEngine;

public class GooglePlayLinkMaker : MonoBehaviour
{
    /// <summary>
    /// Looks up a cartridge ID by exact, case-sensitive string match and returns true with the
    /// package name. Unknown IDs and null match no case and reach the final false with googleID
    /// left empty. One listed case also returns false with an empty string, so being listed here
    /// does not by itself mean a link exists.
    /// </summary>
    private static bool TryGetCartridgeFromID(string id, out string googleID)
	{
		// Assigned before the switch because an out parameter must be set on every path, including
		// the fall-through.
		googleID = string.Empty;
		switch (id)
		{
			case "Game_KingdomRush":
				googleID = "com.ironhidegames.android.kingdomrush";
				return true;
			case "Game_StarCommand":
				googleID = "com.starcommand.scgame";
				return true;
			case "Game_SwordSworcery":
				googleID = "com.capybaragames.sworcery";
				return true;
			case "Game_SuperHexagon":
				googleID = "com.distractionware.superhexagon";
				return true;
			case "Game_WakingMars":
				googleID = "com.tigerstylegames.wakingmars";
				return true;
			case "Game_PlagueInc":
				googleID = "com.miniclip.plagueinc";
				return true;
			case "Game_RidiculousFishing":
				googleID = "com.vlambeer.RidiculousFishing";
				return true;
			case "Game_TheRoom":
				googleID = "com.FireproofStudios.TheRoom";
				return true;
			case "Game_Curosity":
				googleID = string.Empty;
				return false;
			case "Game_TheSilentAge":
				googleID = "dk.houseonfire.android.thesilentage";
				return true;
			case "Game_FluidSE":
				googleID = "com.radiangames.fluid";
				return true;
			case "Game_BuddyAndMe":
				googleID = "com.sunbreakgames.buddyandme";
				return true;
			case "Game_Cthulhu":
				googleID = "com.tinkerhousegames.cstw";
				return true;
			case "Game_OutThere":
				googleID = "com.miclos.google.games.outthere";
				return true;
			case "Game_JoyJoy":
				googleID = "com.radiangames.joyjoy";
				return true;
			case "Game_WindUpKnight2":
				googleID = "com.robotinvader.knightmare2";
				return true;
			case "Game_Rymdkapsel":
				googleID = "com.grapefrukt.games.rymdkapsel1";
				return true;
			case "Game_Kami":
				googleID = "air.com.stateofplaygames.kamifree";
				return true;
			case "Game_Blueprint3D":
				googleID = "com.FDGEntertainment.Blueprint3DHD.gp";
				return true;
			case "Game_Hundreds":
				googleID = "com.semisecretsoftware.Hundreds";
				return true;
			case "Game_Numerity":
				googleID = "com.tortavel.numerity";
				return true;
			case "Game_SmashHit":
				googleID = "com.mediocre.smashhit";
				return true;
			case "Game_Lyne":
				googleID = "com.thomasbowker.lynerelease";
				return true;
			case "Game_Pathogen":
				googleID = "air.com.BirnamWoodGames.Pathogen";
				return true;
			case "Game_HeroAcademy":
				googleID = "com.robotentertainment.heroacademy";
				return true;
			case "Game_SkullsOfTheShogun":
				googleID = "com.seventeenbit.skullsoftheshogun";
				return true;
			case "Game_Hoplite":
				googleID = "com.magmafortress.hoplite";
				return true;
			case "Game_10000000":
				googleID = "com.eightyeightgames.tenmillion";
				return true;
			case "Game_TheRoomTwo":
				googleID = "com.FireproofStudios.TheRoom2";
				return true;
			case "Game_FrozenSynapse":
				googleID = "com.mode7games.frozensynapse";
				return true;
			case "Game_MonumentValley":
				googleID = "com.ustwo.monumentvalley";
				return true;
			case "Game_PunchQuest":
				googleID = "com.noodlecake.punchquest";
				return true;
			case "Game_BosonX":
				googleID = "com.muandheyo.bosonx";
				return true;
			case "Game_TalesOfTheAdventureCompany":
				googleID = "com.slothwerks.totac";
				return true;
			case "Game_Badland":
				googleID = "com.frogmind.badland";
				return true;
			case "Game_Spaceteam":
				googleID = "com.sleepingbeastgames.spaceteam";
				return true;
			case "Game_Osmos":
				googleID = "com.hemispheregames.osmos";
				return true;
			case "Game_GeminiRue":
				googleID = "com.wadjeteye.geminirue.google";
				return true;
			case "Game_VVVVVVV":
				googleID = "air.com.distractionware.vvvvvvmobile";
				return true;
			case "Game_MinesOfMars":
				googleID = "com.wickeyware.minesofmars";
				return true;
			case "Game_Duet":
				googleID = "com.kumobius.android.duet";
				return true;
			case "Game_TimeSurfer":
				googleID = "com.kumobius.android.carpet";
				return true;
		}
		// Reached only when no case label matched.
		return false;
	}

	/// <summary>
	/// Same lookup shape as the cartridge table, but each hit sets toreturn and breaks so control
	/// reaches the logging below. The one case that returns false returns directly and skips the
	/// logging.
	/// </summary>
	private static bool TryGetBookFromID(string id, out string googleID)
	{
		// Stays false for unknown or null IDs, which leave the switch without matching a case.
		bool toreturn = false;
		googleID = string.Empty;
		switch (id)
		{
			case "Book_Lolita":
				googleID = "utvB0I_0SZsC";
			toreturn = true;
				break;
			case "Book_NakedLunch":
				googleID = "MlvMaAKiobgC";
			toreturn = true;
				break;
			case "Book_LeavesOfGrass":
				googleID = "OqzeOeGJaOAC";
			toreturn = true;
				break;
			case "Book_ZorbaTheGreek":
				googleID = "72iabSl3b78C";
			toreturn = true;
				break;
			case "Book_Candide":
				googleID = "Vn7QtD2yI1IC";
			toreturn = true;
				break;
			case "Book_LadyChatterlysLover":
				googleID = "7JAiyO6F2xAC";
			toreturn = true;
				break;
			case "Book_TheScarletLetter":
				googleID = "jJ-s8snbHCIC";
			toreturn = true;
				break;
			case "Book_DrZhivago":
				googleID = "cP9eKNARm4UC";
			toreturn = true;
				break;
			case "Book_BraveNewWorld":
				googleID = "6XdlAwAAQBAJ";
			toreturn = true;
				break;
			case "Book_AnimalFarm":
				googleID = "nkalO3OsoeMC";
			toreturn = true;
				break;
			case "Book_TheFountainhead":
				googleID = "3WiS2jWThFAC";
			toreturn = true;
				break;
			case "Book_OneHundredYears":
				googleID = "6iPhAwAAQBAJ";
			toreturn = true;
				break;
			case "Book_SputnikSweetheart":
				googleID = "ao0i74dbkxQC";
			toreturn = true;
				break;
			case "Book_TropicOfCancer":
				googleID = "D9j8Ix_wnIQC";
			toreturn = true;
				break;
			case "Book_TheCatcherInTheRye":
				googleID = string.Empty;
				return false;
			case "Book_TheMetamophosis":
				googleID = "OaGoWMcx8YcC";
			toreturn = true;
				break;
			case "Book_InvisibleMan":
				googleID = "vdAOAAAAIAAJ";
			toreturn = true;
				break;
			case "Book_Fahrenheit451":
				googleID = "OYtkbGl2j0sC";
			toreturn = true;
				break;
			case "Book_MidnightsChildren":
				googleID = "IT6vfrb5fNcC";
			toreturn = true;
				break;
			case "Book_RightsOfMan":
				googleID = "-zVAXNTwgD8C";
			toreturn = true;
				break;
			case "Book_ClockworkOrange":
				googleID = "fVnqpwphxeAC";
			toreturn = true;
				break;
			case "Book_HuckleberryFinn":
				googleID = "0sRjAmlz_cEC";
			toreturn = true;
				break;
			case "Book_Frankenstein":
				googleID = "1kdBB08BuMQC";
			toreturn = true;
				break;
			case "Book_HeartOfDarkness":
				googleID = "GEUkTfSmZsEC";
			toreturn = true;
				break;
			case "Book_Howl":
				googleID = "N597dkOndMAC";
			toreturn = true;
				break;
			case "Book_NativeSon":
				googleID = "ufD7WeGZPA4C";
			toreturn = true;
				break;
			case "Book_NothingToHide":
				googleID = "UUdQi4FxRxAC";
			toreturn = true;
				break;
			case "Book_SlaughterhouseFive":
				googleID = "FM4y7N1kM9AC";
			toreturn = true;
				break;
			case "Book_Ulysses":
				googleID = "fCp3h2KFVU0C";
			toreturn = true;
				break;
			case "Book_We":
				googleID = "E8u0xlN9GUkC";
			toreturn = true;
				break;
		}

		// Logs the ID and the result on every call that leaves through the end of the switch,
		// including misses, where the logged ID is empty.
		Debug.Log(googleID);
		Debug.Log(toreturn);

		return toreturn;
	}

    /// <summary>
    /// Public entry for cartridge links. For example, an ID whose table entry is a package name P
    /// gives the app-details address ending in id=P, and returns true. On failure the output is an
    /// empty string, not null.
    /// </summary>
    public static bool TryGetGameCartridgeProductID(string cartridgeID, out string googleURL)
    {
		// The initial value is discarded, since the lookup always assigns its out argument.
		string tempid = string.Empty;
        if (TryGetCartridgeFromID(cartridgeID, out tempid))
        {
			googleURL = "https://play.google.com/store/apps/details?id=" + tempid;
			return true;
        }
        // The failure path still assigns the out parameter, as C# requires on every return.
        googleURL = string.Empty;
        return false;
    }

	/// <summary>
	/// Book counterpart of the method above with the same success and failure contract. It builds a
	/// book-details address instead, and through TryGetBookFromID it also writes to the debug log.
	/// </summary>
	public static bool TryGetBookProductID(string bookID, out string googleURL)
	{
		string tempid = string.Empty;
		if (TryGetBookFromID(bookID, out tempid))
		{
			googleURL = "https://play.google.com/store/books/details?id=" + tempid;
			return true;
		}
		googleURL = string.Empty;
		return false;
	}
}
