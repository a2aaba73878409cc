/*
 * Rebuilds the hero widget from progression statistics. It clears the widget, adds one group per
 * episode that has some completion, then adds a global group with play time and completion
 * percentage, and finally tells the wrapper to populate the widget. Each group is keyed by its
 * localized title, and entries join a group by passing that same title. Every entry is a
 * two-string array of label and value, paired with an empty second array.
 */
using UnityEngine;
using System;

public class HeroWidgetUtils
{
	public static void UpdateHeroWidget()
	{
		// Clearing comes first and PopulateWidget last, so every group and entry is registered
		// before the widget is populated.
		Debug.Log("Updating Hero Widget Data");
		HeroWidgetWrapper.ClearWidget();
		PopulateEpisodes();
		PopulateGlobal();
		HeroWidgetWrapper.PopulateWidget();
	}

	static private void PopulateGlobal()
	{
		string titleTag = HardcodedLocalizedTextManager.getLocalizedString("HeroWidgetUtils28690150");
		HeroWidgetWrapper.CreateNewGroup(titleTag);

		//Gameplay Time
		TimeSpan t = TimeSpan.FromSeconds(GlobalSingletonWrapper<ProgressionMgr>.Instance.ScaledGamePlayTime);
		// Hours is the hour part within a day (0 to 23), and days are dropped, so 90061 seconds (1
		// day, 1h, 1m, 1s) formats as 01h:01m.
		string gameplayTime = string.Format("{0:D2}h:{1:D2}m",t.Hours,t.Minutes);

		//Completion
		double percentageFloat = ProgressionMgr.StatTracker.GameCompletion()*100;
		percentageFloat = Math.Round(percentageFloat,1);
		string percentage = percentageFloat.ToString("0.0")+"%";

		//Gameplay Time String
		string[] localizedGameplayTime = new string[2];
		localizedGameplayTime[0] = HardcodedLocalizedTextManager.getLocalizedString("UINetworkDataStats15132870");
		localizedGameplayTime[1] = gameplayTime;
		string[] emptyArray = new string[0];
		HeroWidgetWrapper.CreateNewListEntry(titleTag, localizedGameplayTime, emptyArray);

		string[] localizedCompletion = new string[2];
		localizedCompletion[0] = HardcodedLocalizedTextManager.getLocalizedString("HeroWidgetUtils42951316");
		localizedCompletion[1] = percentage;
		string[] emptyArray2 = new string[0];
		HeroWidgetWrapper.CreateNewListEntry(titleTag, localizedCompletion, emptyArray2);

	}

	static private void PopulateEpisode(int episodeNumber)
	{
		// The displayed number is the index plus one, so index 0 appears as 1. The full title also
		// serves as the group key for the entries below.
		string title = HardcodedLocalizedTextManager.getLocalizedString("UINetworkDataStats19690790") + " "+(episodeNumber+1);
        StatTracker.EpisodeStats episodeStats = ProgressionMgr.StatTracker.GetEpisodeStats(episodeNumber);
        // Episodes with no completion are skipped before any group is created, so they add nothing
        // to the widget.
        if (episodeStats.EpisodeCompletion() <= 0) 
        {
            return;
        }
		HeroWidgetWrapper.CreateNewGroup(title);

		//Cameras
		string[] localizedCamerasFound = new string[2];
		localizedCamerasFound[0] = HardcodedLocalizedTextManager.getLocalizedString("UINetworkDataStats61458308")+": ";
		// Values read as found over total, for example "3/10".
		localizedCamerasFound[1] = ""+episodeStats.CamerasViewed+"/"+episodeStats.totalCameras;
		string[] emptyArray = new string[0];
		
		//Games
		string[] localizedGamesFound = new string[2];
		localizedGamesFound[0] = HardcodedLocalizedTextManager.getLocalizedString("UINetworkDataStats49946912")+": ";
		localizedGamesFound[1] = ""+episodeStats.GamesFound+"/"+episodeStats.totalGames;
		string[] emptyArray2 = new string[0];
		
		//Books
		string[] localizedBooksFound = new string[2];
		localizedBooksFound[0] = HardcodedLocalizedTextManager.getLocalizedString("UINetworkDataStats15085103")+": ";
		localizedBooksFound[1] = ""+episodeStats.BooksFound+"/"+episodeStats.totalBooks;
		string[] emptyArray3 = new string[0];

		//Tapes
		string[] localizedTapesFound = new string[2];
		localizedTapesFound[0] = HardcodedLocalizedTextManager.getLocalizedString("UINetworkDataStats91380248")+": ";
		localizedTapesFound[1] = ""+episodeStats.TapesFound+"/"+episodeStats.totalTapes;
		string[] emptyArray4 = new string[0];
		
		//Points of Interest
		string[] localizedPOI = new string[2];
		localizedPOI[0] = HardcodedLocalizedTextManager.getLocalizedString("UINetworkDataStats46530612")+": ";
		// Points of interest come from methods rather than fields on the stats object.
		localizedPOI[1] = ""+episodeStats.POIScanned()+"/"+episodeStats.TotalPOI();
		string[] emptyArray5 = new string[0];
		
		//Dev Commentary
		string[] localizedDevComm = new string[2];
		localizedDevComm[0] = HardcodedLocalizedTextManager.getLocalizedString("UINetworkDataStats67724688")+": ";
		localizedDevComm[1] = ""+episodeStats.DevCommentaryHeard+"/"+episodeStats.totalDevCommentary;
		string[] emptyArray6 = new string[0];		

		// Entries are added only after their group exists and appear in this order.
		HeroWidgetWrapper.CreateNewListEntry(title, localizedCamerasFound, emptyArray);
		HeroWidgetWrapper.CreateNewListEntry(title, localizedGamesFound, emptyArray2);
		HeroWidgetWrapper.CreateNewListEntry(title, localizedBooksFound, emptyArray3);
		HeroWidgetWrapper.CreateNewListEntry(title, localizedTapesFound, emptyArray4);
		HeroWidgetWrapper.CreateNewListEntry(title, localizedPOI, emptyArray5);
		HeroWidgetWrapper.CreateNewListEntry(title, localizedDevComm, emptyArray6);
	}

	static private void PopulateEpisodes()
	{
		// Visits episode indices 0 through 4, which are shown as episodes 1 to 5.
		for (int i = 0; i < 5; i++) 
		{	
			PopulateEpisode(i);
		}
	}
}
