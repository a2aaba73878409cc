using UnityEngine;
using System.Collections.Generic;

public class InAppPurchaseDataHolder : MonoBehaviour
{
	#region Primary Singleton Elements
	/// <summary>
	/// Shares the settings prefab with the other holders. The error tag is the same one the other
	/// holders use.
	/// </summary>
	public static InAppPurchaseDataHolder instance
	{
		get
		{
			if(_instance == null)
			{
				GameObject prefab = Resources.Load("iOSFeatures/iOSDataHolder") as GameObject;
				if(prefab != null)
				{
					_instance = prefab.GetComponent<InAppPurchaseDataHolder>();	
				}
				else
				{
					instanceNotFound = true;
					_instance = new InAppPurchaseDataHolder();
				}
			}
			if(instanceNotFound)
			{
				Debug.LogError("[GameCenterIDsList] instance not found");
			}
			return _instance;
		}
	}
	private static InAppPurchaseDataHolder _instance;
	private static bool instanceNotFound = false;
	#endregion

	//The most all-encompasing "Shutup and Take My Money" shade, this string has to match the one in ReceiptValidator.cs
	public string bundleIdentifier = string.Empty;
	
	//The unique portions of the product IDs for each of the in-app purchases found in IAPurchase.cs
	public List<string> identifiers = new List<string>();
	
	//This enum connects directy to public List<string> identifiers and should match it one-to-one
	//It's just here so enums work inside of IAPurchase.cs
	public enum Identifiers
	{
		MakingOfChapter1 = 0,
		MakingOfChapter2,
		MakingOfChapter3,
		MakingOfChapter4,
		MakingOfChapter5,
		FreeMakingOfChapter1,
		FreeMakingOfChapter2,
		FreeMakingOfChapter3,
		FreeMakingOfChapter4,
		FreeMakingOfChapter5,
		FreeMakingOfPart0,
		Chapter2,
		Chapter3,
		Chapter4,
		Chapter5,
		FreeChapter2,
		FreeChapter3,
		FreeChapter4,
		FreeChapter5,
		SeasonPass,
		FreeSeasonPass,
		SeasonPassMinusOne,
		SeasonPassMinusTwo,
		SeasonPassMinusThree
	}
	
	/// <summary>
	/// Builds the full product ID as bundleIdentifier + "." + identifiers[i]. With bundle "a.b" and
	/// entry "ch2", the result is "a.b.ch2".
	/// </summary>
	public string GetProductIdentifier(Identifiers identifier)
	{
		if((int)identifier >= identifiers.Count)
		{
			return string.Empty;
		}

		return bundleIdentifier+"."+identifiers[(int)identifier];
	}
	
	/// <summary>
	/// A linear scan over every enum value comparing full product IDs. The first match wins, so
	/// duplicate entries resolve to the lower value.
	/// </summary>
	public Identifiers GetIdentifierForString(string identifierString)
	{
		foreach(int enumIndex in System.Enum.GetValues(typeof(Identifiers)))
		{
			if(GetProductIdentifier((Identifiers)enumIndex) == identifierString)
			{
				return (Identifiers)enumIndex;
			}
		}
		
		// No match is not signalled to the caller. The error is logged and Chapter2 is returned as
		// the fallback.
		Debug.LogError("[InAppPurchaseDataHolder] Searching for invalid identifier string: "+identifierString);
		return Identifiers.Chapter2;
	}
}
