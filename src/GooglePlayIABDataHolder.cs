using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Maps each Identifiers value to a Google Play product ID by position, so the identifiers list
/// must follow the enum order.
/// </summary>
public class GooglePlayIABDataHolder : MonoBehaviour
{
	public enum Identifiers
	{
		Chapter2,
		Chapter3,
		Chapter4,
		Chapter5,
		MakingOfPart1,
		MakingOfPart2,
		MakingOfPart3,
		MakingOfPart4,
		MakingOfPart5,
		SeasonPass,
		FullSeasonPassBundle2,
		FullSeasonPassBundle3,
		FullSeasonPassBundle4
	}

	static GooglePlayIABDataHolder _instance;
	static bool instanceNotFound;

	public static GooglePlayIABDataHolder instance
	{
		get
		{
			if (_instance == null)
			{
				GameObject _asset = Resources.Load("GooglePlayGamesFeatures/GooglePlayIABDataHolder") as GameObject;
				if (_asset != null)
				{
					_instance = _asset.GetComponent<GooglePlayIABDataHolder>();
				}
				else
				{
					instanceNotFound = true;
					_instance = new GooglePlayIABDataHolder();
				}
			}
			if (instanceNotFound)
			{
				Debug.LogError("[GooglePlayIABDataHolder] instance not found");
			}
			return _instance;
		}
	}

	public List<string> identifiers = new List<string>();

	/// <summary>
	/// Enum values with no matching list entry return an empty string.
	/// </summary>
	public string GetProductIdentifier(Identifiers identifier)
	{
		return (int)identifier < identifiers.Count ? identifiers[(int)identifier] : string.Empty;
	}

	/// <summary>
	/// Returns the first enum value whose product ID matches; when nothing matches, this logs an
	/// error and returns Chapter2.
	/// </summary>
	public Identifiers GetIdentifierForString(string identifierString)
	{
		foreach (Identifiers identifier in Enum.GetValues(typeof(Identifiers)))
		{
			if (GetProductIdentifier(identifier) == identifierString)
			{
				return identifier;
			}
		}
		Debug.LogError("[GooglePlayIABDataHolder] Searching for invalid identifier string: " + identifierString);
		return Identifiers.Chapter2;
	}
}
