/*
 * Stands in for the Game Center calls with no effect: every method is empty, the player is always
 * reported authenticated, and the alias is a fixed string.
 */
using UnityEngine;

public static class GameCenterManagerBridge
{
	public static void AskToAuthenticate(){}
	public static string PlayerAlias {get{return "SamplePlayer";}}
	public static bool isAuthenticated {get{return true;}}
	public static void AuthenticatePlayer(){}
	public static void UnlockAchievement(int achievementIndex, float percentage = 100.0f){}
	public static void SubmitValueToLeaderboard(GameCenterIDsList.LeaderboardNames leaderboardName, long submitedValue){}
	public static void DisplayGameCenterViewController(){}
}
