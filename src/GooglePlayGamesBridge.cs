using System;
using UnityEngine;

/// <summary>
/// The game's calls to Google Play Games, made through SnapshotsWrapper with the IDs of
/// GooglePlayGamesIDsList. Without the Java plugin no player is signed in and nothing is sent.
/// </summary>
public static class GooglePlayGamesBridge
{
	static string _playerDisplayName;

	/// <summary>
	/// The signed-in player's name; null until a sign-in has fetched it, and again after SignOut.
	/// </summary>
	public static string playerDisplayName
	{
		get { return _playerDisplayName; }
	}

	public static bool isAuthenticated()
	{
		return SnapshotsWrapper.IsConnected();
	}

	/// <summary>
	/// The callback gets true once the player has signed in, false if the sign-in failed.
	/// </summary>
	public static void AskToAuthenticatePlayer(Action<bool> callback)
	{
		SnapshotsWrapper.SignIn(false,
			() =>
			{
				SnapshotsWrapper.GetPlayerDisplayName(name => _playerDisplayName = name, null);
				if (callback != null)
				{
					callback(true);
				}
			},
			error =>
			{
				if (callback != null)
				{
					callback(false);
				}
			});
	}

	public static void SignOut()
	{
		_playerDisplayName = null;
	}

	/// <summary>
	/// Google Play achievements are either locked or unlocked, so only unlock = true is sent.
	/// </summary>
	public static void UnlockAchievement(int achievementIndex, bool unlock)
	{
		if (unlock)
		{
			SnapshotsWrapper.UnlockAchievement(GooglePlayGamesIDsList.instance.getAchievementID(achievementIndex));
		}
	}

	public static void SubmitScore(GooglePlayGamesIDsList.LeaderboardNames leaderboard, long score)
	{
		SnapshotsWrapper.SubmitScore(GooglePlayGamesIDsList.instance.getLeaderboardID(leaderboard), score);
	}
}
