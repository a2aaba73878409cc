/*
 * Lists the cue sheet names treated as Cooper dialogue in three groups and tests a sheet name
 * against them.
 */
using System;

public static class DialogCueSheetNames
{
	public static readonly string[] CooperInventorySheets = new string[]{
			"Cooper_CH1_Item",
			"Cooper_CH1_Inventory",
            "Cooper_CH2_Inventory",
            "Cooper_CH3_Inventory",
            "Cooper_CH5_Inventory",
		};

    public static readonly string[] CooperPOISheets = new string[]{
			"CH1_COOPER_POI",
            "CH2/CH2_COOPER_POI",
            "CH3/CH3_COOPER_POI",
		};

	public static readonly string[] CooperCallSheets = new string[]{
			"Cooper_CH1_Call",
			"CH2/Cooper_CH2_Call",
			"CH3/Cooper_CH3_Call",
		};

    /// <summary>
    /// Linear ordinal comparison that stops at the first match; a null sheet matches nothing
    /// because no entry is null.
    /// </summary>
    public static bool IsSheetInCollection(String sheet, string[] collection)
	{
		bool isSheet = false;
		for(int s = 0; s < collection.Length && !isSheet; s++)
		{
			if(String.Equals(collection[s], sheet))
			{
				isSheet = true;
			}
		}
		return isSheet;
	}

	/// <summary>
	/// True if the exact name is in any of the three lists, e.g. "CH2/Cooper_CH2_Call" matches but
	/// "Cooper_CH2_Call" does not.
	/// </summary>
	public static bool IsCooperDialog(String sheet)
	{
		return IsSheetInCollection(sheet, CooperInventorySheets) || IsSheetInCollection(sheet, CooperPOISheets) || IsSheetInCollection(sheet, CooperCallSheets);
	}
}
