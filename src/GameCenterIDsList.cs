/*
 * Holds the Game Center achievement and leaderboard ID strings as lists on a component of a
 * Resources prefab, and lets callers look them up by index. The enums name those indexes: each
 * value's integer is the position of its ID in the matching list. The instance property loads the
 * prefab on first use and reads the component straight off the asset, and a lookup past the end of
 * a list returns an empty string.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameCenterIDsList : MonoBehaviour
{
	//enum to map the "id" attribute of each achievement node in GameCenterAchievements.xml, this order should match
	//as well as the order listed in the "GameCenterIDsList" component in the prefab at Assets/Resources/iOSFeatures/iOSDataHolder.prefab
	public enum AchievementNames
	{
		/// <summary>
		/// Values count up from 0 with no gaps, so the chapter one entries are 0 to 4; chapter four
		/// has one extra entry, which puts completeChapterFour at 20 and completeChapterFive at 25,
		/// and inserting a value shifts every later index.
		/// </summary>
		listenToAllCh1ZagerTapes = 0,
		scannedAllCh1ScannablePOI,
		foundAllCh1BannedBooksAndGameCartridges,
		lookedIntoEveryRoom,
		completeChapterOne,

		listenToAllCh2ZagerTapes,
		scannedAllCh2ScannablePOI,
		foundAllCh2BannedBooksAndGameCartridges,
		lookedIntoEveryCh2Room,
		completeChapterTwo,

		listenToAllCh3ZagerTapes,
		scannedAllCh3ScannablePOI,
		foundAllCh3BannedBooksAndGameCartridges,
		lookedIntoEveryCh3Room,
		completeChapterThree,
		
		listenToAllCh4ZagerTapes,
		scannedAllCh4ScannablePOI,
		foundAllCh4BannedBooksAndGameCartridges,
		watchTVAndListenPetri,
		lookedIntoEveryCh4Room,
		completeChapterFour,
		
		listenToAllCh5ZagerTapes,
		scannedAllCh5ScannablePOI,
		foundAllCh5BannedBooksAndGameCartridges,
		lookedIntoEveryCh5Room,
		completeChapterFive
	}
	
	public enum LeaderboardNames
	{
		/// <summary>
		/// getLeaderboardID casts these values to list positions, so CompletionTime reads
		/// leaderboardIDs[0] and Ep5CompletionTime reads leaderboardIDs[4].
		/// </summary>
		CompletionTime = 0,
		Ep2CompletionTime,
		Ep3CompletionTime,
		Ep4CompletionTime,
		Ep5CompletionTime
	}
	
	#region Primary Singleton Elements
	public static GameCenterIDsList instance
	{
		get
		{
			if(_instance == null)
			{
				GameObject prefab = Resources.Load("iOSFeatures/iOSDataHolder") as GameObject;
				if(prefab != null)
				{
					// If the prefab lacks this component, GetComponent gives null, _instance stays
					// null and the next access tries the load again.
					_instance = prefab.GetComponent<GameCenterIDsList>();	
				}
				else
				{
					_instance = new GameCenterIDsList();
					instanceNotFound = true;
				}
			}
			// The flag is never cleared, so once the prefab has failed to load, every later access
			// logs the error again.
			if(instanceNotFound)
			{
				Debug.LogError("[GameCenterIDsList] instance not found");
			}
			return _instance;
		}
	}
	private static GameCenterIDsList _instance;
	private static bool instanceNotFound = false;
	#endregion
	
	public List<string> achievementIDs = new List<string>();
	public List<string> leaderboardIDs = new List<string>();
	
	#region helpers
	public string getAchievementID(int achievementIndex)
	{
		// With three IDs in the list, index 3 or above returns string.Empty instead of throwing.
		if(achievementIndex >= achievementIDs.Count)
		{
			return string.Empty;
		}
		else
		{
			return achievementIDs[achievementIndex];
		}
	}
	
	public string getLeaderboardID(LeaderboardNames leaderboardName)
	{
		if((int)leaderboardName >= leaderboardIDs.Count)
		{
			return string.Empty;
		}
		else
		{
			return leaderboardIDs[(int)leaderboardName];
		}
	}
	#endregion
}
