/*
 * Keeps one record per dialog speaker that ties together an enum value, the speaker name used in
 * dialog XML, a localized display name and a subtitle color, and answers lookups between them.
 * InitializeMaps builds the records, fetching each localized name once, and fills two static
 * dictionaries, one keyed by enum value and one by XML name. The four public lookup methods only
 * read those dictionaries, so InitializeMaps must run before any of them. A lookup that misses
 * logs an error and returns a fallback value instead of throwing.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharacterNameMap
{
	/// <summary>
	/// XML names that dialog files use to identify speakers. InitializeMaps pairs each one with an
	/// enum value. The string must match the dialog XML exactly, because the lookup dictionary
	/// compares keys with the default case-sensitive comparer.
	/// </summary>
	public const string HOPE_NAME = "Hope";
	public const string MIREILLE_NAME = "Mireille";
	public const string ZAGER_NAME = "Zager";
	public const string DERRINGER_NAME = "Derringer";
	public const string HEADMASTER_NAME = "Headmaster";
	public const string COOPER_NAME = "Cooper";
	public const string PRIZRAK_NAME = "Prizrak";
	public const string MADDIE_NAME = "Maddie";
	public const string KEVIN_NAME = "Kevin";
	public const string ROBERT_NAME = "Robert";
	public const string SANCHEZ_NAME = "Sanchez";
	public const string INTERCOM_NAME = "Intercom";
	public const string DATABROKER_NAME = "Data Broker";
	public const string WEEP_NAME = "Weep";
	public const string LIBRARIAN_NAME = "Librarian";
	public const string DISPATCH_NAME = "Dispatch";
	public const string DAVID_NAME = "David";
	public const string JUNE_NAME = "June";
	public const string LESLIE_NAME = "Leslie";
	public const string MITCHELL_NAME = "Mitchell";
	public const string GEORGE_NAME = "George";
	public const string EDWIN_NAME = "Edwin";
	public const string STATION16_NAME = "Station 16";
	public const string AIRPORT_PA_NAME = "Airport PA";
	public const string MS0098_6778_NAME = "MS0098-6778";
	public const string STATION14_NAME = "Station 14";
	public const string STATION25_NAME = "Station 25";
	public const string VICE_ADMIRAL_MATTHEWS_NAME = "Vice Admiral Matthews";
	public const string MAMMOTH_NAME = "Mammoth";
	public const string AMMASH_NAME = "Ammash";
	public const string PERETZ_NAME = "Peretz";
	public const string WATCH_STANDER_NAME = "Watch Stander";
	/// <summary>
	/// C# identifiers cannot start with a digit, so these names take a leading underscore. The
	/// string values keep the plain form.
	/// </summary>
	public const string _257P_NAME = "257-P";
	public const string _545X_NAME = "545-X";
	public const string _713P_NAME = "713-P";
	public const string MARJORIE_NAME = "Marjorie";
	/// <summary>
	/// This constant's value does not follow its identifier. InitializeMaps pairs it with
	/// Character._390, so dialog XML must use this value to reach that speaker.
	/// </summary>
	public const string DOPE_NAME = "390";
	public const string CHURCH_NAME = "Church";
	public const string KOSURI_NAME = "Kosuri";
	public const string WALKER_NAME = "Walker";
	public const string NIEVES_NAME = "Nieves";
	public const string PLESKO_NAME = "Plesko";
	public const string WHITE_NAME = "White";
	public const string COSTA_NAME = "Costa";
	public const string RATHORE_NAME = "Rathore";
	public const string NAVY_USN_NAME = "Navy USN";
	public const string UAV_DISPATCH_NAME = "UAV Dispatch";
	public const string PRIZRAK_LOOTER_1_NAME = "Prizrak Looter #1";
	public const string PRIZRAK_LOOTER_2_NAME = "Prizrak Looter #2";
	public const string PRESIDENT_NAME = "President";
	public const string SIEGAL_NAME = "Siegal";
	public const string PRAGER_NAME = "Prager";
	public const string VARGHESE_NAME = "Varghese";
	public const string KEATING_NAME = "Keating";
	public const string HADRICK_NAME = "Hadrick";
	public const string EVELYN_NAME = "Evelyn";
	public const string ORDERLY_NAME = "Orderly";
	public const string MALE_GUEST_NAME = "Male Guest";
	public const string FEMALE_GUEST_NAME = "Female Guest";
	public const string PSYCHIATRIST_NAME = "Psychiatrist";
	public const string HUSBAND_NAME = "Husband";
	public const string DOCTOR_NAME = "Doctor";
	public const string SUPERVISOR_NAME = "Supervisor";
	public const string SON_NAME = "Son";
	public const string _390A_NAME = "390-A";
	public const string _390C_NAME = "390-C";
	public const string _390D_NAME = "390-D";
	public const string _390E_NAME = "390-E";
	public const string _390F_NAME = "390-F";
	public const string _390G_NAME = "390-G";
	public const string TREGLAZOV_NAME = "Treglazov";

	/// <summary>
	/// One row of the map. The properties have public setters, but nothing in this class assigns
	/// them after construction, so a row is fixed once InitializeMaps builds it.
	/// </summary>
	private class CharacterClass {
		public CharacterClass(Character character, string xmlName, string localizedName, string colorCode) { 
			Character = character;
			XMLName = xmlName;
			LocalizedName = localizedName;
			ColorCode = colorCode;
		}

		public Character Character { get; set; }
		public string XMLName { get; set; }
		public string LocalizedName { get; set; }
		public string ColorCode { get; set; }
	}

	/// <summary>
	/// Nothing in this class depends on member order. InitializeMaps adds rows in its own order,
	/// and both dictionaries are keyed lookups. A new member therefore needs only a matching Add
	/// call. Without one, GetXMLName for that member logs an error and returns an empty string.
	/// </summary>
	public enum Character {
		Hope, Mireille, Zager, Derringer, Headmaster, Cooper, Prizrak, Maddie, Kevin, Robert, Sanchez, Intercom, DataBroker, Weep_933W, Librarian, 
		Dispatch, David, June, Leslie, Mitchell, George, Edwin, Station16, AirportPA, MS0098_6778, Station14, Station25, ViceAdmiralMatthews, Mammoth, Ammash, Peretz, 
		WatchStander, _257P, _545X, _713P, Marjorie, Walker, Nieves, Plesko, White, Costa, Rathore, NavyUSN, 
		UAVDispatch, President, Siegal, Prager, Varghese, Keating, Hadrick, Evelyn, Orderly, MaleGuest, FemaleGuest, Psychiatrist, 
		Husband, Doctor, Supervisor, Son, _390A, _390C, _390D, _390E, _390F, _390G, _390, Church, 
		Kosuri, 
		PrizrakLooter1, PrizrakLooter2,Treglazov
	};

	/// <summary>
	/// Subtitle colors, each six hex digits with no leading '#'. Several speakers share a constant,
	/// and RED doubles as the fallback in GetCharacterSubtitleColor.
	/// </summary>
	private const string RED			= "E30000";
	private const string ORANGE		= "E14B00"; 
	private const string PURPLE		= "9B30FF";
	private const string DOPE_PURPLE= "9A2FFE";
	private const string BLUE		= "1E90FF";
	private const string YELLOW		= "FFC800"; 
	private const string LIGHT_PINK = "FFB6C1"; // Not currently in use.
	private const string LIGHT_BLUE	= "ADD8E6";
	private const string TURQUOISE	= "40E0D0";
	private const string DARK_BLUE	= "1919FF";

	/// <summary>
	/// Both maps stay null until InitializeMaps runs. A lookup before then throws
	/// NullReferenceException at TryGetValue and never reaches the logged fallback.
	/// </summary>
	private static Dictionary<Character, CharacterClass> characterEnumToCharacterClassDictionary = null;
	private static Dictionary<string, CharacterClass> xmlNameToCharacterClassDictionary;


	/// <summary>
	/// Builds both dictionaries from scratch. Localized names hold whatever GetLocalizedString
	/// returned during the most recent call. Calling this again fetches them anew and swaps in new
	/// dictionary instances.
	/// </summary>
	public static void InitializeMaps() {
		// The capacity is preset to the number of enum members because one row per member is
		// expected. It is only a starting size, and the list still grows if more rows are added.
		List<CharacterClass> characterList = new List<CharacterClass>(System.Enum.GetNames(typeof(Character)).Length);
		
        // Where localized name grabs can happen.
        characterList.Add(new CharacterClass(Character.Hope, HOPE_NAME, GetLocalizedString("DialogEngine92471408"), PURPLE));
        // Each row pairs an enum value, its XML name, a localization ID passed unchanged to
        // GetLocalizedString, and a subtitle color.
        characterList.Add(new CharacterClass(Character.Mireille, MIREILLE_NAME, GetLocalizedString("DialogEngine14362837"), ORANGE));
        characterList.Add(new CharacterClass(Character.Zager, ZAGER_NAME, GetLocalizedString("DialogEngine1067018"), BLUE));
        characterList.Add(new CharacterClass(Character.Derringer, DERRINGER_NAME, GetLocalizedString("DialogEngine29215470"), RED));
        characterList.Add(new CharacterClass(Character.Headmaster, HEADMASTER_NAME, GetLocalizedString("DialogEngine30559292"), RED));
        characterList.Add(new CharacterClass(Character.Cooper, COOPER_NAME, GetLocalizedString("DialogEngine96526216"), BLUE));
        characterList.Add(new CharacterClass(Character.Prizrak, PRIZRAK_NAME, GetLocalizedString("DialogEngine9489276"), RED));
        characterList.Add(new CharacterClass(Character.Maddie, MADDIE_NAME, GetLocalizedString("DialogEngine66509752"), YELLOW));
        characterList.Add(new CharacterClass(Character.Kevin, KEVIN_NAME, GetLocalizedString("DialogEngine85793296"), ORANGE));
        characterList.Add(new CharacterClass(Character.Robert, ROBERT_NAME, GetLocalizedString("DialogEngine96454288"), RED));
        characterList.Add(new CharacterClass(Character.Sanchez, SANCHEZ_NAME, GetLocalizedString("DialogEngine18707218"), RED));
        characterList.Add(new CharacterClass(Character.Intercom, INTERCOM_NAME, GetLocalizedString("DialogEngine21024862"), ORANGE));
        characterList.Add(new CharacterClass(Character.DataBroker, DATABROKER_NAME, GetLocalizedString("DialogEngine71208328"), BLUE));
        characterList.Add(new CharacterClass(Character.Weep_933W, WEEP_NAME, GetLocalizedString("CharacterNameMap3837073"), BLUE));
        characterList.Add(new CharacterClass(Character.Librarian, LIBRARIAN_NAME, GetLocalizedString("CharacterNameMap66812104"), BLUE));
        characterList.Add(new CharacterClass(Character.Dispatch, DISPATCH_NAME, GetLocalizedString("CharacterNameMap92035416"), ORANGE));
        characterList.Add(new CharacterClass(Character.David, DAVID_NAME, GetLocalizedString("CharacterNameMap56500868"), BLUE));
        characterList.Add(new CharacterClass(Character.June, JUNE_NAME, GetLocalizedString("CharacterNameMap47817044"), TURQUOISE));
        characterList.Add(new CharacterClass(Character.Leslie, LESLIE_NAME, GetLocalizedString("CharacterNameMap41168016"), LIGHT_BLUE));
        characterList.Add(new CharacterClass(Character.Mitchell, MITCHELL_NAME, GetLocalizedString("CharacterNameMap97059784"), TURQUOISE));
        characterList.Add(new CharacterClass(Character.George, GEORGE_NAME, GetLocalizedString("CharacterNameMap74223584"), BLUE));
        characterList.Add(new CharacterClass(Character.Edwin, EDWIN_NAME, GetLocalizedString("CharacterNameMap40784008"), LIGHT_BLUE));
        characterList.Add(new CharacterClass(Character.Station16, STATION16_NAME, GetLocalizedString("CharacterNameMap99858984"), RED));
        characterList.Add(new CharacterClass(Character.AirportPA, AIRPORT_PA_NAME, GetLocalizedString("CharacterNameMap30535700"), BLUE));
        characterList.Add(new CharacterClass(Character.MS0098_6778, MS0098_6778_NAME, GetLocalizedString("CharacterNameMap56863244"), BLUE));
        characterList.Add(new CharacterClass(Character.Station14, STATION14_NAME, GetLocalizedString("CharacterNameMap22603848"), RED));
        characterList.Add(new CharacterClass(Character.Station25, STATION25_NAME, GetLocalizedString("CharacterNameMap16665448"), ORANGE));
        characterList.Add(new CharacterClass(Character.ViceAdmiralMatthews, VICE_ADMIRAL_MATTHEWS_NAME, GetLocalizedString("CharacterNameMap42816836"), RED));
        characterList.Add(new CharacterClass(Character.Mammoth, MAMMOTH_NAME, GetLocalizedString("CharacterNameMap47799688"), RED));
        characterList.Add(new CharacterClass(Character.Ammash, AMMASH_NAME, GetLocalizedString("CharacterNameMap93420792"), BLUE));
        characterList.Add(new CharacterClass(Character.Peretz, PERETZ_NAME, GetLocalizedString("CharacterNameMap16401125"), LIGHT_BLUE));
        characterList.Add(new CharacterClass(Character.WatchStander, WATCH_STANDER_NAME, GetLocalizedString("CharacterNameMap72339016"), ORANGE));
        characterList.Add(new CharacterClass(Character._257P, _257P_NAME, GetLocalizedString("CharacterNameMap20607666"), BLUE));
        characterList.Add(new CharacterClass(Character._545X, _545X_NAME, GetLocalizedString("CharacterNameMap25223258"), LIGHT_BLUE));
        characterList.Add(new CharacterClass(Character._713P, _713P_NAME, GetLocalizedString("CharacterNameMap76020064"), DARK_BLUE));
        characterList.Add(new CharacterClass(Character.Marjorie, MARJORIE_NAME, GetLocalizedString("CharacterNameMap10647680"), LIGHT_BLUE));
        characterList.Add(new CharacterClass(Character.Walker, WALKER_NAME, GetLocalizedString("CharacterNameMap67271824"), BLUE));
        characterList.Add(new CharacterClass(Character.Nieves, NIEVES_NAME, GetLocalizedString("CharacterNameMap56221704"), LIGHT_BLUE));
        characterList.Add(new CharacterClass(Character.Plesko, PLESKO_NAME, GetLocalizedString("CharacterNameMap2470732"), ORANGE));
        characterList.Add(new CharacterClass(Character.White, WHITE_NAME, GetLocalizedString("CharacterNameMap54900044"), LIGHT_BLUE));
        characterList.Add(new CharacterClass(Character.Costa, COSTA_NAME, GetLocalizedString("CharacterNameMap15911473"), BLUE));
        characterList.Add(new CharacterClass(Character.Rathore, RATHORE_NAME, GetLocalizedString("CharacterNameMap56697672"), LIGHT_BLUE));
        characterList.Add(new CharacterClass(Character.NavyUSN, NAVY_USN_NAME, GetLocalizedString("CharacterNameMap69173592"), BLUE));
        characterList.Add(new CharacterClass(Character.UAVDispatch, UAV_DISPATCH_NAME, GetLocalizedString("CharacterNameMap5938316"), LIGHT_BLUE));
        characterList.Add(new CharacterClass(Character.President, PRESIDENT_NAME, GetLocalizedString("CharacterNameMap262308"), BLUE));
        characterList.Add(new CharacterClass(Character.Siegal, SIEGAL_NAME, GetLocalizedString("CharacterNameMap81685448"), LIGHT_BLUE));
        characterList.Add(new CharacterClass(Character.Prager, PRAGER_NAME, GetLocalizedString("CharacterNameMap10085644"), LIGHT_BLUE));
        characterList.Add(new CharacterClass(Character.Varghese, VARGHESE_NAME, GetLocalizedString("CharacterNameMap77976752"), LIGHT_BLUE));
        characterList.Add(new CharacterClass(Character.Keating, KEATING_NAME, GetLocalizedString("CharacterNameMap32051734"), LIGHT_BLUE));
        characterList.Add(new CharacterClass(Character.Hadrick, HADRICK_NAME, GetLocalizedString("CharacterNameMap26863220"), LIGHT_BLUE));
        characterList.Add(new CharacterClass(Character.Evelyn, EVELYN_NAME, GetLocalizedString("CharacterNameMap43084376"), LIGHT_BLUE));
        characterList.Add(new CharacterClass(Character.Orderly, ORDERLY_NAME, GetLocalizedString("CharacterNameMap36853900"), LIGHT_BLUE));
        characterList.Add(new CharacterClass(Character.MaleGuest, MALE_GUEST_NAME, GetLocalizedString("CharacterNameMap439786"), BLUE));
        characterList.Add(new CharacterClass(Character.FemaleGuest, FEMALE_GUEST_NAME, GetLocalizedString("CharacterNameMap56263976"), LIGHT_BLUE));
        characterList.Add(new CharacterClass(Character.Psychiatrist, PSYCHIATRIST_NAME, GetLocalizedString("CharacterNameMap71675536"), LIGHT_BLUE));
        characterList.Add(new CharacterClass(Character.Husband, HUSBAND_NAME, GetLocalizedString("CharacterNameMap72732608"), LIGHT_BLUE));
        characterList.Add(new CharacterClass(Character.Doctor, DOCTOR_NAME, GetLocalizedString("CharacterNameMap69136080"), LIGHT_BLUE));
        characterList.Add(new CharacterClass(Character.Supervisor, SUPERVISOR_NAME, GetLocalizedString("CharacterNameMap9136689"), LIGHT_BLUE));
        characterList.Add(new CharacterClass(Character.Son, SON_NAME, GetLocalizedString("CharacterNameMap9891666"), LIGHT_BLUE));
        characterList.Add(new CharacterClass(Character._390A, _390A_NAME, GetLocalizedString("CharacterNameMap60964876"), BLUE));
        characterList.Add(new CharacterClass(Character._390C, _390C_NAME, GetLocalizedString("CharacterNameMap21305624"), BLUE));
        characterList.Add(new CharacterClass(Character._390D, _390D_NAME, GetLocalizedString("CharacterNameMap55591564"), BLUE));
        characterList.Add(new CharacterClass(Character._390E, _390E_NAME, GetLocalizedString("CharacterNameMap56753476"), BLUE));
        characterList.Add(new CharacterClass(Character._390F, _390F_NAME, GetLocalizedString("CharacterNameMap58519404"), BLUE));
        characterList.Add(new CharacterClass(Character._390G, _390G_NAME, GetLocalizedString("CharacterNameMap27325370"), BLUE));
        // This row's XML name is DOPE_NAME and its color is DOPE_PURPLE, so the _390 speaker is
        // found by the string in DOPE_NAME, not by a name built from the enum member.
        characterList.Add(new CharacterClass(Character._390, DOPE_NAME, GetLocalizedString("CharacterNameMap54584388"), DOPE_PURPLE));
        characterList.Add(new CharacterClass(Character.Church, CHURCH_NAME, GetLocalizedString("CharacterNameMap6105721"), BLUE));
        characterList.Add(new CharacterClass(Character.Kosuri, KOSURI_NAME, GetLocalizedString("CharacterNameMap68744928"), LIGHT_BLUE));
		characterList.Add(new CharacterClass(Character.PrizrakLooter1,PRIZRAK_LOOTER_1_NAME, GetLocalizedString("CharacterNameMap49344296"), RED));
		characterList.Add(new CharacterClass(Character.PrizrakLooter2,PRIZRAK_LOOTER_2_NAME, GetLocalizedString("CharacterNameMap64868276"), ORANGE));
		characterList.Add(new CharacterClass(Character.Treglazov, TREGLAZOV_NAME, GetLocalizedString("CharacterNameMap88885120"), ORANGE));
        
		// New instances are created on each call, so a repeated call cannot collide with keys left
		// by an earlier one.
		characterEnumToCharacterClassDictionary = new Dictionary<Character, CharacterClass>();
		xmlNameToCharacterClassDictionary = new Dictionary<string, CharacterClass>();
		// Both dictionaries point at the same row objects, so a lookup by enum value and a lookup
		// by XML name reach the same instance.
		for(int i = 0; i < characterList.Count; i++) {
			CharacterClass characterClass = characterList[i];
			// Dictionary.Add throws ArgumentException on a duplicate key. Two rows with the same
			// enum value or the same XML name therefore abort initialization partway. Because the
			// new dictionaries were already assigned to the static fields, the map is left holding
			// only the rows added before the duplicate.
			characterEnumToCharacterClassDictionary.Add(characterClass.Character, characterClass);
			xmlNameToCharacterClassDictionary.Add(characterClass.XMLName, characterClass);
		}
	}

	#region Localized Name Grabber

	/// <summary>
	/// Every localized name is fetched through this method, and only InitializeMaps calls it. Names
	/// are therefore resolved at build time, not when a lookup runs.
	/// </summary>
	private static string GetLocalizedString(string ID) {
		return HardcodedLocalizedTextManager.getLocalizedString(ID);
	}



	#endregion


	/// <summary>
	/// Use this to retrieve a character's localized name.
	/// </summary>
	/// <returns>The localized character name.</returns>
	/// <param name="xmlName">The name of the character as it appears in the dialog XML.</param>
	public static string GetLocalizedName(string xmlName) {
		string retVal;
		
		CharacterClass characterClass;
		// The lookup needs the exact XML name, case included. For example, "Hope" finds its row,
		// while "hope" misses, logs an error and yields an empty string. A null xmlName throws
		// ArgumentNullException from TryGetValue.
		if(xmlNameToCharacterClassDictionary.TryGetValue(xmlName, out characterClass)) {
			retVal = characterClass.LocalizedName;
		} else {
			// An empty string is the miss value, so a caller cannot tell a missing speaker from
			// one whose localized text came back empty.
			retVal = string.Empty;
			Debug.LogError("[CharacterNameMap] Could not find requested character in dictionary.  Please add this character and spelling to dictionary!");
		}
		
		return retVal;
	}


	/// <summary>
	/// The reverse of GetCharacter: it returns the XML name stored for an enum value. A miss
	/// happens for an enum member that has no Add row in InitializeMaps, or for a value cast from
	/// an integer outside the enum. A miss logs an error and returns an empty string.
	/// </summary>
	public static string GetXMLName(Character character) {
		string retVal;
		
		CharacterClass characterClass;
		if(characterEnumToCharacterClassDictionary.TryGetValue(character, out characterClass)) {
			retVal = characterClass.XMLName;
		} else {
			retVal = string.Empty;
			Debug.LogError("[CharacterNameMap] Could not find requested character in dictionary.  Please add this character and spelling to dictionary!");
		}
		
		return retVal;
	}


	/// <summary>
	/// Returns the character enum associated witht he name passed in.
	/// </summary>
	/// <returns>The requested character.</returns>
	/// <param name="xmlName">The name of the character - this is the character name that's in the dialog XML!</param>
	public static Character GetCharacter(string xmlName) {
		Character retVal;
		
		CharacterClass characterClass;
		// A miss returns Character.Hope rather than a distinct value. An unknown or misspelled
		// name therefore looks the same as Hope in the return value, and only the logged error
		// reveals it. For example, GetCharacter("hope") returns Hope through the fallback path.
		if(xmlNameToCharacterClassDictionary.TryGetValue(xmlName, out characterClass)) {
			retVal = characterClass.Character;
		} else {
			retVal = Character.Hope;
			Debug.LogError("[CharacterNameMap] Could not find requested name in dictionary. It is either spelled wrong, or was not added to the dictionary.");
		}
		
		return retVal;
	}
	
	/// <summary>
	/// Returns the subtitle color for a speaker's XML name. RED is set first as the fallback, so a
	/// miss still yields a usable color after logging. Unlike the other lookups, this log includes
	/// the name that was tried.
	/// </summary>
	public static string GetCharacterSubtitleColor(string characterName) {
		string retVal = RED;
		
		CharacterClass characterClass;
		if(xmlNameToCharacterClassDictionary.TryGetValue(characterName, out characterClass)) {
			retVal = characterClass.ColorCode;
		} else {
			Debug.LogError("[CharacterNameMap] Could not find requested name in dictionary. It is either spelled wrong, or was not added to the dictionary. Tried name: " + characterName);
		}
		
		return retVal;
	}
}
