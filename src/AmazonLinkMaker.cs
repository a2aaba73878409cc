/// <summary>
/// Maps the game's own cartridge and book identifiers, such as "Game_Kami" or "Book_We", to product
/// ID strings used for store links. Two private lookups hold the tables as string switches and
/// report whether an entry counts as linkable. The two public Try methods call them and copy the
/// string out only when the lookup returns true; otherwise they hand back an empty string. The
/// class keeps no state, so its methods can be called in any order.
/// </summary>
public static class AmazonLinkMaker
{
  /// <summary>
  /// Matches id exactly and case-sensitively against each case, and the returned bool decides
  /// linkability, not whether amazonID is empty.
  /// </summary>
  private static bool TryGetCartridgeFromID(string id, out string amazonID)
  {
    // An out parameter must be assigned on every path, so it starts empty and stays empty for ids
    // with no match.
    amazonID = string.Empty;
    switch (id)
    {
      case "Game_KingdomRush":
        amazonID = "B00A6RCSKC";
        return true;
      case "Game_StarCommand":
        amazonID = "B00FG1Q5J8";
        return true;
      case "Game_SwordSworcery":
        amazonID = "B00HPSU2T4";
        // This entry fills amazonID yet returns false, so TryGetGameCartridgeProductID discards
        // the string and its caller receives an empty productID.
        return false;
      case "Game_SuperHexagon":
        amazonID = "B00BVDNKSY";
        return true;
      // Entries with no product set an empty string and return false, which gives the same result
      // as an unknown id.
      case "Game_WakingMars":
        amazonID = string.Empty;
        return false;
      case "Game_PlagueInc":
        amazonID = "B00AESN8XY";
        return true;
      case "Game_RidiculousFishing":
        amazonID = "B00GS68OLC";
        return true;
      case "Game_TheRoom":
        amazonID = "B00C7TAF3Y";
        return true;
      case "Game_Curosity":
        amazonID = string.Empty;
        return false;
      case "Game_TheSilentAge":
        amazonID = "B00KBUJAAU";
        return true;
      case "Game_FluidSE":
        amazonID = "B00KS9MRYK";
        return true;
      case "Game_BuddyAndMe":
        amazonID = "B00F08ADX6";
        return true;
      case "Game_Cthulhu":
        amazonID = "B008F8FDY2";
        return true;
      case "Game_OutThere":
        amazonID = "B00IHK3VDS";
        return true;
      case "Game_JoyJoy":
        amazonID = "B00K6PCAK2";
        return true;
      case "Game_WindUpKnight2":
        amazonID = "B00K36E65G";
        return true;
      case "Game_Rymdkapsel":
        amazonID = string.Empty;
        return false;
      case "Game_Kami":
        amazonID = "B00HEQ2K6A";
        return true;
      case "Game_Blueprint3D":
        amazonID = "B00CTS3DYQ";
        return true;
      case "Game_Hundreds":
        amazonID = string.Empty;
        return false;
      case "Game_Numerity":
        amazonID = string.Empty;
        return false;
      case "Game_SmashHit":
        amazonID = "B00LDNE3FG";
        return true;
      case "Game_Lyne":
        amazonID = "B00HA8WNZ0";
        return true;
      case "Game_Pathogen":
        amazonID = "B00HCH5TA0";
        return true;
      case "Game_Hoplite":
        amazonID = "B00J8HER78";
        return true;
      case "Game_10000000":
        amazonID = "B00BTJMS1A";
        return true;
      case "Game_TheRoomTwo":
        amazonID = "B00IEBE7GK";
        return true;
      case "Game_MonumentValley":
        amazonID = "B00KA7JIII";
        return true;
      case "Game_PunchQuest":
        amazonID = "B00CFOGCAG";
        return true;
      case "Game_TalesOfTheAdventureCompany":
        amazonID = "B00KIX0VVM";
        return true;
      case "Game_Badland":
        amazonID = "B00GMSZCMK";
        return true;
      case "Game_Spaceteam":
        amazonID = "B00EL5SQRO";
        return true;
      case "Game_Osmos":
        amazonID = "B00AK0X5VQ";
        return true;
      case "Game_GeminiRue":
        amazonID = "B00HDZLICE";
        return true;
      case "Game_VVVVVVV":
        amazonID = "B00KY154PQ";
        return true;
      case "Game_Continue":
        amazonID = "B00IZTYOSW";
        return true;
      case "Game_MinesOfMars":
        amazonID = "B00IZTYOSW";
        return true;
      case "Game_TimeSurfer":
        amazonID = "B00INGE342";
        return true;
    }
    // Reached for any id not listed above, including null, because a string switch with no null
    // case simply matches nothing.
    return false;
  }

  /// <summary>
  /// Same lookup scheme as TryGetCartridgeFromID, but every listed book returns true with a
  /// non-empty string, so false here only means the id was not found.
  /// </summary>
  private static bool TryGetBookFromID(string id, out string amazonID)
  {
    amazonID = string.Empty;
    switch (id)
    {
      case "Book_Lolita":
        amazonID = "B003WUYRB8";
        return true;
      case "Book_NakedLunch":
        amazonID = "B0090G0NRU";
        return true;
      case "Book_LeavesOfGrass":
        amazonID = "B00B7NPSHO";
        return true;
      case "Book_ZorbaTheGreek":
        amazonID = "B0073GUME8";
        return true;
      case "Book_Candide":
        amazonID = "B00LIFOX3Q";
        return true;
      case "Book_LadyChatterlysLover":
        amazonID = "B009M7G1PU";
        return true;
      case "Book_TheScarletLetter":
        amazonID = "B009JMCWNI";
        return true;
      case "Book_DrZhivago":
        amazonID = "B004BLK7JI";
        return true;
      case "Book_BraveNewWorld":
        amazonID = "B00JTYQJ3K";
        return true;
      case "Book_AnimalFarm":
        amazonID = "B003ZX868W";
        return true;
      case "Book_TheFountainhead":
        amazonID = "B002OSXDAU";
        return true;
      case "Book_OneHundredYears":
        amazonID = "B007IETMI2";
        return true;
      case "Book_SputnikSweetheart":
        amazonID = "B000FC1KIY";
        return true;
      case "Book_TropicOfCancer":
        amazonID = "B00A1AIK7Y";
        return true;
      case "Book_TheCatcherInTheRye":
        amazonID = "B00F8I3ZTM";
        return true;
      case "Book_TheMetamophosis":
        amazonID = "B0030ILXVO";
        return true;
      case "Book_InvisibleMan":
        amazonID = "B003WUYR9K";
        return true;
      case "Book_Fahrenheit451":
        amazonID = "B0064CPN7I";
        return true;
      case "Book_MidnightsChildren":
        amazonID = "B003WUYQCS";
        return true;
      case "Book_RightsOfMan":
        amazonID = "B00DSPAES2";
        return true;
      case "Book_ClockworkOrange":
        amazonID = "B005HSGB6W";
        return true;
      case "Book_HuckleberryFinn":
        amazonID = "B004UJISMY";
        return true;
      case "Book_Frankenstein":
        amazonID = "B0084BN44Q";
        return true;
      case "Book_HeartOfDarkness":
        amazonID = "B008TVG8A8";
        return true;
      case "Book_Howl":
        amazonID = "B004PLNQII";
        return true;
      case "Book_NativeSon":
        amazonID = "B002BY779U";
        return true;
      case "Book_NothingToHide":
        amazonID = "B0053PY3EQ";
        return true;
      case "Book_SlaughterhouseFive":
        amazonID = "B000SEGHT6";
        return true;
      case "Book_Ulysses":
        amazonID = "B0077SEX60";
        return true;
      case "Book_We":
        amazonID = "B00JL05S2U";
        return true;
    }
    return false;
  }

  /// <summary>
  /// Public entry for cartridges. For example, "Game_Kami" returns true with productID
  /// "B00HEQ2K6A", while "Game_SwordSworcery" returns false with an empty productID even though the
  /// lookup set a string.
  /// </summary>
  public static bool TryGetGameCartridgeProductID(string cartridgeID, out string productID)
  {
    // The initializer is replaced by the lookup's out value before it is read.
    string amazonID = string.Empty;
    if (AmazonLinkMaker.TryGetCartridgeFromID(cartridgeID, out amazonID))
    {
      productID = amazonID;
      return true;
    }
    // Reset explicitly rather than passing amazonID on, so a false result always comes with an
    // empty productID.
    productID = string.Empty;
    return false;
  }

  /// <summary>
  /// Book counterpart of TryGetGameCartridgeProductID: "Book_We" gives true and "B00JL05S2U", and
  /// an unlisted id gives false and an empty productID.
  /// </summary>
  public static bool TryGetBookProductID(string bookID, out string productID)
  {
    string amazonID = string.Empty;
    if (AmazonLinkMaker.TryGetBookFromID(bookID, out amazonID))
    {
      productID = amazonID;
      return true;
    }
    productID = string.Empty;
    return false;
  }
}
