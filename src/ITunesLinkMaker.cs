/*
 * Turns a cartridge ID string from game data into an App Store link with affiliate parameters. The
 * public TryGetGameCartridgeURL first maps the string to a GameCartridge value through
 * TryGetCartridgeFromID. The private overload then builds the link from a fixed host, the caller's
 * country code and a per-cartridge path, and finally adds parameters chosen by GetUsedAffilate.
 * Both steps report failure through a false return and an empty url, so callers should test the
 * return value before opening the link.
 */
using UnityEngine;

public static class ITunesLinkMaker
{
	/// <summary>
	/// These values serve only as switch keys inside this class, so their order carries no meaning;
	/// a member yields a link only if it has a case both in TryGetCartridgeFromID and in the URL
	/// switch.
	/// </summary>
	private enum GameCartridge
	{
		InfinityBlade,
		KingdomRush,
		StarCommand,
		RidiculousFishing,
		YearWalk,
		SwordSworcery,
		SuperHexagon,
		WakingMars,
		TheRoom,
		Starbloom,
		PlagueInc,
		Curosity,
		Bastion,
		PapaSangre,
		DelversDrop,
		TheSilentAge,
		Device6,
		Rymdkapsel,
		Home,
		Kami,
		Blueprint3D,
		Hundreds,
		PuzzleJuice,
		Numerity,
		SkullsOfTheShogun,
		HeroAcademy,
		Hoplite,
		x10000000,
		TheRoomTwo,
		FrozenSynapse,
		MonumentValley,
		PunchQuest,
		BosonX,
		ShadowrunReturns,
		TalesOfTheAdventureCompany,
		Badland,
		Spaceteam,
		Osmos,
		GeminiRue,
		VVVVVVV,
		Continue,
		FTL,
		BrokenAge,
		MinesOfMars,
		Duet,
		TimeSurfer
	}
	
	/// <summary>
	/// Chooses how the finished store link is wrapped: the first member appends tracking query
	/// parameters, the second nests the store link inside a redirect link, and None leaves the link
	/// as built.
	/// </summary>
	private enum AffilateProgram
	{
		PHG,
		TradeDoubler,
		None
	}

	/// <summary>
	/// The country code is never read, so every input, including an empty or null code, gets the
	/// first member and the query-string branch below.
	/// </summary>
	private static AffilateProgram GetUsedAffilate(string countryCode)
	{
		return AffilateProgram.PHG;
	}

	/// <summary>
	/// Matching is exact and case-sensitive, and the "Game_" prefix is part of each key, so an ID
	/// without it, or a null ID, falls to the default case.
	/// </summary>
	private static bool TryGetCartridgeFromID(string id, out GameCartridge gameCartridge)
	{
		switch(id)
		{
		case "Game_InfinityBlade": 				gameCartridge = GameCartridge.InfinityBlade; 				return true;
		case "Game_KingdomRush":				gameCartridge = GameCartridge.KingdomRush;					return true;
		case "Game_StarCommand":				gameCartridge = GameCartridge.StarCommand;					return true;
		case "Game_RidiculousFishing":			gameCartridge = GameCartridge.RidiculousFishing;			return true;
		case "Game_YearWalk":					gameCartridge = GameCartridge.YearWalk;						return true;
		case "Game_SwordSworcery":				gameCartridge = GameCartridge.SwordSworcery;				return true;
		case "Game_WakingMars":					gameCartridge = GameCartridge.WakingMars;					return true;
		case "Game_TheRoom":					gameCartridge = GameCartridge.TheRoom;						return true;
		case "Game_Starbloom":					gameCartridge = GameCartridge.Starbloom;					return true;
		case "Game_PlagueInc":					gameCartridge = GameCartridge.PlagueInc;					return true;
		case "Game_Curosity":					gameCartridge = GameCartridge.Curosity;						return true;
		case "Game_Bastion":					gameCartridge = GameCartridge.Bastion;						return true;
		case "Game_PapaSangre":					gameCartridge = GameCartridge.PapaSangre;					return true;
		case "Game_DelversDrop":				gameCartridge = GameCartridge.DelversDrop;					return true;
		case "Game_TheSilentAge":				gameCartridge = GameCartridge.TheSilentAge;					return true;
		case "Game_SuperHexagon":				gameCartridge = GameCartridge.SuperHexagon;					return true;
		case "Game_Device6":					gameCartridge = GameCartridge.Device6;						return true;
		case "Game_Rymdkapsel":					gameCartridge = GameCartridge.Rymdkapsel;					return true;
		case "Game_Home":						gameCartridge = GameCartridge.Home;							return true;
		case "Game_Kami":						gameCartridge = GameCartridge.Kami;							return true;
		case "Game_Blueprint3D":				gameCartridge = GameCartridge.Blueprint3D;					return true;
		case "Game_Hundreds":					gameCartridge = GameCartridge.Hundreds;						return true;
		case "Game_PuzzleJuice":				gameCartridge = GameCartridge.PuzzleJuice;					return true;
		case "Game_Numerity":					gameCartridge = GameCartridge.Numerity;						return true;
		case "Game_SkullsOfTheShogun":			gameCartridge = GameCartridge.SkullsOfTheShogun;			return true;
		case "Game_HeroAcademy":				gameCartridge = GameCartridge.HeroAcademy;					return true;
		case "Game_Hoplite":					gameCartridge = GameCartridge.Hoplite;						return true;
		case "Game_10000000":					gameCartridge = GameCartridge.x10000000;					return true;
		case "Game_TheRoomTwo":					gameCartridge = GameCartridge.TheRoomTwo;					return true;
		case "Game_FrozenSynapse":				gameCartridge = GameCartridge.FrozenSynapse;				return true;
		case "Game_MonumentValley":				gameCartridge = GameCartridge.MonumentValley;				return true;
		case "Game_PunchQuest":					gameCartridge = GameCartridge.PunchQuest;					return true;
		case "Game_BosonX":						gameCartridge = GameCartridge.BosonX;						return true;
		case "Game_ShadowrunReturns":			gameCartridge = GameCartridge.ShadowrunReturns;				return true;
		case "Game_TalesOfTheAdventureCompany":	gameCartridge = GameCartridge.TalesOfTheAdventureCompany;	return true;
		case "Game_Badland":					gameCartridge = GameCartridge.Badland;						return true;
		case "Game_Spaceteam":					gameCartridge = GameCartridge.Spaceteam;					return true;
		case "Game_Osmos":						gameCartridge = GameCartridge.Osmos;						return true;
		case "Game_GeminiRue":					gameCartridge = GameCartridge.GeminiRue;					return true;
		case "Game_VVVVVVV":					gameCartridge = GameCartridge.VVVVVVV;						return true;
		case "Game_Continue":					gameCartridge = GameCartridge.Continue;						return true;
		case "Game_FTL":						gameCartridge = GameCartridge.FTL;							return true;
		case "Game_BrokenAge":					gameCartridge = GameCartridge.BrokenAge;					return true;
		case "Game_MinesOfMars":				gameCartridge = GameCartridge.MinesOfMars;					return true;
		case "Game_Duet":						gameCartridge = GameCartridge.Duet;							return true;
		case "Game_TimeSurfer":					gameCartridge = GameCartridge.TimeSurfer;					return true;
		// The out parameter must be assigned on every path, so the first member is filled in as a
		// placeholder; it means nothing when false is returned, and the public overload ignores
		// it.
		default:								gameCartridge = GameCartridge.InfinityBlade;				return false;
		}
	}

	/// <summary>
	/// An unknown or null cartridgeID stops here with false and an empty url, before the country
	/// code or the affiliate program is looked at.
	/// </summary>
	public static bool TryGetGameCartridgeURL(string cartridgeID, string countryCode, out string url)
	{
		GameCartridge gameCartridge;
		if(TryGetCartridgeFromID(cartridgeID, out gameCartridge))
		{
			return TryGetGameCartridgeURL(gameCartridge, countryCode, out url);
		}
		else
		{
			url = string.Empty;
			return false;
		}
	}

	private static bool TryGetGameCartridgeURL(GameCartridge gameCartridge, string countryCode, out string url)
	{
		bool returnValue = true;
		string baseURL = string.Empty;
		baseURL += "https://itunes.apple.com/";
		// The country code is appended as one path segment with no check or escaping; an empty or
		// null code leaves the host's trailing slash right before the app path, giving two slashes
		// in a row.
		baseURL += countryCode;

		// Each case adds one cartridge's store path, made of a name slug and the numeric app id.
		switch(gameCartridge)
		{
		case GameCartridge.InfinityBlade:				baseURL += "/app/infinity-blade-iii/id610003290";				break;
		case GameCartridge.KingdomRush:					baseURL += "/app/kingdom-rush/id516378985";						break;
		case GameCartridge.StarCommand:					baseURL += "/app/star-command/id632079234"; 					break;
		case GameCartridge.RidiculousFishing:			baseURL += "/app/ridiculous-fishing-tale-redemption/id601831815"; break;
		case GameCartridge.YearWalk:					baseURL += "/app/year-walk/id555916407"; 						break;
		case GameCartridge.SwordSworcery:				baseURL += "/app/superbrothers-sword-sworcery/id424912055"; 	break;
		case GameCartridge.SuperHexagon:				baseURL += "/app/super-hexagon/id549027629"; 					break;
		case GameCartridge.WakingMars:					baseURL += "/app/waking-mars/id462397814"; 						break;
		case GameCartridge.TheRoom:						baseURL += "/app/the-room/id552039496"; 						break;
		case GameCartridge.Starbloom:					baseURL += "/app/starbloom/id547490093"; 						break;
		case GameCartridge.PlagueInc:					baseURL += "/app/plague-inc./id525818839"; 						break;
		case GameCartridge.Bastion:						baseURL += "/app/bastion/id537773100"; 							break;
		case GameCartridge.PapaSangre:					baseURL += "/app/papa-sangre/id407536885"; 						break;
		case GameCartridge.TheSilentAge:				baseURL += "/app/the-silent-age/id580991034"; 					break;
		case GameCartridge.Device6:						baseURL += "/app/device-6/id680366065"; 						break;
		case GameCartridge.Rymdkapsel:					baseURL += "/app/rymdkapsel/id663547503"; 						break;
		case GameCartridge.Home:						baseURL += "/app/home-unique-horror-adventure/id656723874"; 	break;
		case GameCartridge.Kami:						baseURL += "/app/kami/id710724007"; 							break;
		case GameCartridge.Blueprint3D:					baseURL += "/app/blueprint-3d/id456244246"; 					break;
		case GameCartridge.Hundreds:					baseURL += "/app/hundreds/id493536432"; 						break;
		case GameCartridge.PuzzleJuice:					baseURL += "/app/puzzlejuice/id457273926"; 						break;
		case GameCartridge.Numerity:					baseURL += "/app/numerity/id687075219"; 						break;
		case GameCartridge.SkullsOfTheShogun:			baseURL += "/app/skulls-of-the-shogun/id710354958"; 			break;
		case GameCartridge.HeroAcademy:					baseURL += "/app/hero-academy/id488156323"; 					break;
		case GameCartridge.Hoplite:						baseURL += "/app/hoplite/id782438457"; 							break;
		case GameCartridge.x10000000:					baseURL += "/app/10000000/id544385071"; 						break;
		case GameCartridge.TheRoomTwo:					baseURL += "/app/the-room-two/id667362389"; 					break;
		case GameCartridge.FrozenSynapse:				baseURL += "/app/frozen-synapse/id634991828"; 					break;
		case GameCartridge.MonumentValley:				baseURL += "/app/monument-valley/id728293409"; 					break;
		case GameCartridge.PunchQuest:					baseURL += "/app/punch-quest/id554223561"; 						break;
		case GameCartridge.BosonX:						baseURL += "/app/boson-x/id660600531"; 							break;
		case GameCartridge.ShadowrunReturns:			baseURL += "/app/shadowrun-returns/id667026182"; 				break;
		case GameCartridge.TalesOfTheAdventureCompany:	baseURL += "/app/tales-adventure-company/id862880494"; 			break;
		case GameCartridge.Badland:						baseURL += "/app/badland/id535176909"; 							break;
		case GameCartridge.Spaceteam:					baseURL += "/app/spaceteam/id570510529"; 						break;
		case GameCartridge.Osmos:						baseURL += "/app/osmos/id382991304"; 							break;
		case GameCartridge.GeminiRue:					baseURL += "/app/gemini-rue/id614678683"; 						break;
		case GameCartridge.VVVVVVV:						baseURL += "/app/vvvvvv/id880645949"; 							break;
		case GameCartridge.Continue:					baseURL += "/app/continue-9876543210/id748095052"; 				break;
		case GameCartridge.FTL:							baseURL += "/app/ftl-faster-than-light/id833951143"; 			break;
		case GameCartridge.BrokenAge:					baseURL += "/app/broken-age/id887649233"; 						break;
		case GameCartridge.MinesOfMars:					baseURL += "/app/mines-of-mars/id670407610"; 					break;
		case GameCartridge.Duet:						baseURL += "/app/duet-game/id634235735"; 						break;
		case GameCartridge.TimeSurfer:					baseURL += "/app/time-surfer/id549361775"; 						break;

		// Two members that TryGetCartridgeFromID does map have no case above, so their IDs land
		// here: the host and country text built so far is discarded, and the method returns false
		// with an empty url.
		default:
			baseURL = string.Empty;
			returnValue = false;
			break;
		}
		
		// url starts as the plain store link so the affiliate step can either extend it or replace
		// it; on the default path it stays empty because that step is skipped.
		url = baseURL;

		if(returnValue)
		{
			AffilateProgram program = GetUsedAffilate(countryCode);
			switch(program)
			{
			case AffilateProgram.PHG:
				// The query string goes straight onto url, and baseURL is left without it.
				url += "?mt=8&uo=4&at=AFFILIATE_TOKEN";
				break;
			case AffilateProgram.TradeDoubler:
				// Here the query goes onto baseURL instead, because baseURL is then escaped and
				// embedded whole as the last parameter of the redirect link.
				baseURL += "?mt=8&uo=4&partnerId=2003";
				
				// This replaces the plain store link built above, so the result starts with the
				// redirect host and the store link appears only, percent-encoded, at its end.
				url = "http://clkuk.tradedoubler.com/click?p=PROGRAM_ID&a=AFFILIATE_ID&url=";
				// EscapeURL percent-encodes characters such as ':', '/', '?' and '&', so the
				// nested link's own query isn't split into parameters of the outer link.
				url += WWW.EscapeURL(baseURL);
				break;
			}
		}
		
		// True exactly when a store path was found; the affiliate step can change url but never
		// this result.
		return returnValue;
	}
}
