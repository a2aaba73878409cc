using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the Google Play Games achievement and leaderboard IDs set on the prefab. List positions
/// are the lookup keys.
/// </summary>
public class GooglePlayGamesIDsList : MonoBehaviour
{
	public enum LeaderboardNames
	{
		CH1_SPEEDRUN,
		CH2_SPEEDRUN,
		CH3_SPEEDRUN,
		CH4_SPEEDRUN,
		CH5_SPEEDRUN
	}

	static GooglePlayGamesIDsList _instance;
	static bool instanceNotFound;

	public static GooglePlayGamesIDsList instance
	{
		get
		{
			if (_instance == null)
			{
				GameObject _asset = Resources.Load("GooglePlayGamesFeatures/GooglePlayGamesDataHolder") as GameObject;
				if (_asset != null)
				{
					_instance = _asset.GetComponent<GooglePlayGamesIDsList>();
				}
				else
				{
					_instance = new GooglePlayGamesIDsList();
					instanceNotFound = true;
				}
			}
			if (instanceNotFound)
			{
				Debug.LogError("[GooglePlayGamesIDsList] instance not found");
			}
			return _instance;
		}
	}

	public List<string> achievementIDs = new List<string>();
	public List<string> leaderboardIDs = new List<string>();

	/// <summary>
	/// An index past the list's end yields an empty string.
	/// </summary>
	public string getAchievementID(int achievementIndex)
	{
		return achievementIndex < achievementIDs.Count ? achievementIDs[achievementIndex] : string.Empty;
	}

	public string getLeaderboardID(LeaderboardNames leaderboardName)
	{
		return (int)leaderboardName < leaderboardIDs.Count ? leaderboardIDs[(int)leaderboardName] : string.Empty;
	}
}
