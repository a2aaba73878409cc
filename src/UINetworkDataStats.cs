/*
 * Builds a scrolling list of play statistics: BuildStatList collects title/result rows, Start
 * instantiates one row item per entry and places them top to bottom, and a footer is put below the
 * last row. OnEnable refreshes the texts of existing rows, and Update rewrites the playtime row
 * every frame. Rows come from the total playtime followed by two blocks per unlocked chapter.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UINetworkDataStats : MonoBehaviour {

	public class Stats
	{
		public string title;
		public string result;
		/// <summary>
		/// When true, the row after this one is placed 87.5 units lower instead of 50.
		/// </summary>
		public bool insertMoreSpaceBelow;

		public Stats(string _title = "", string _result = "", bool _insertMoreSpaceBelow = false)
		{
			title = _title;
			result = _result;
			insertMoreSpaceBelow = _insertMoreSpaceBelow;
		}
	}

	[SerializeField]
	UINetwork _uiNetwork;

	public UINetworkDataStatsItem _itemTile;

	public Transform _parentTransform;
	public Transform _footer;

	/// <summary>
	/// Set by BuildStatList to the playtime row's position, which is 0 whenever any rows exist.
	/// </summary>
	int playtimeStatIndex = 0;

	List<UINetworkDataStatsItem> _statUIItems = new List<UINetworkDataStatsItem>();

	void Start()
	{
		// Example: playtime row at -100 with extra space, then the episode header at -187.5 (also
		// extra space), then the next row at -275.
		float posY = -100;
		List<Stats> stats = BuildStatList();
		float lastPosY = 0.0f;
		for(int i = 0; i < stats.Count; i++)
		{
			// Rows are cloned from _itemTile; the id set below decides the row's background shade
			// in ShowItem.
			UINetworkDataStatsItem item = Instantiate(_itemTile.transform).GetComponent<UINetworkDataStatsItem>();
			item.transform.parent = _parentTransform;
			item.transform.localScale = Vector3.one;
			item.transform.localPosition = new Vector3( 0, posY, 0 );

			if( stats[i].insertMoreSpaceBelow == false )
			{
				posY -= 50;
			}
			else
			{
				posY -= 87.5f;
			}
			item.id = i;
			item.name = "item" + i;
			item.ShowItem(stats[i].title, stats[i].result);
			lastPosY = item.transform.localPosition.y;
			_statUIItems.Add(item);
		}

		// Set the footer position.
		_footer.localPosition = new Vector3(_footer.localPosition.x, lastPosY - 100, _footer.localPosition.z);
	}

	void Update()
	{
		// The bounds check covers the case of no rows.
		if (playtimeStatIndex < _statUIItems.Count)
		_statUIItems[playtimeStatIndex].result.text = GetPlaytimeString();
	}

	/// <summary>
	/// On the first enable OnEnable runs before Start, so _statUIItems is still empty and the loop
	/// breaks at once; later enables update the built rows in place.
	/// </summary>
	void RefreshUILabels()
	{
		List<Stats> stats = BuildStatList();
		for(int i = 0; i < stats.Count; i++)
		{
			// Rows beyond those created in Start are skipped; no new items are made here.
			if (i >= _statUIItems.Count)
			break;
			_statUIItems[i].ShowItem(stats[i].title, stats[i].result);
		}
	}

	void OnEnable()
	{
		RefreshUILabels();
	}

	List<Stats> BuildStatList()
	{
		List<Stats> allStats = new List<Stats>();

		StatTracker activeStatTracker = ProgressionMgr.StatTracker;

		// Without a stat tracker the list is empty and no rows are built.
		if (activeStatTracker == null)
		return allStats;

		allStats.Add(new Stats(HardcodedLocalizedTextManager.getLocalizedString("UINetworkDataStats15132870"), GetPlaytimeString(), true));
		playtimeStatIndex = allStats.Count - 1;

		int maxChapterUnlocked = (int)GlobalSingletonWrapper<ProgressionMgr>.Instance.CurrentChapter;
		// Chapters 0 to CurrentChapter - 1 are covered, cast from CurrentChapter to int.
		for (int i = 0; i < maxChapterUnlocked; i++)
		{
			StatTracker.EpisodeStats episodeStats = ProgressionMgr.StatTracker.GetEpisodeStats(i);

			if (episodeStats != null)
			{
				allStats.AddRange(GetFirstBlockList(episodeStats));
				allStats.AddRange(GetSecondBlockList(episodeStats));
			}
			else
			{
				Debug.LogError("[UINetworkDataStats] BuildStatList - Couldn't retrieve Episode Stats.");
			}
		}
		return allStats;
	}

	List<UINetworkDataStats.Stats> GetFirstBlockList(StatTracker.EpisodeStats episodeStats)
	{
		List<UINetworkDataStats.Stats> statsList = new List<Stats>(6);
		// The header shows completion as a truncated percent: 0.876 becomes 87%.
		statsList.Add(new Stats(
				HardcodedLocalizedTextManager.getLocalizedString("UINetworkDataStats19690790")
				+ " " + episodeStats.EpisodeNumber + " "
				+ HardcodedLocalizedTextManager.getLocalizedString("UINetworkDataStats25059214")
				, ((int)(100.0f * episodeStats.EpisodeCompletion())) + "%", true));

		// Totals are floats rounded with RoundToInt; rows whose total rounds to 0 or less are left
		// out.
		TryAddToStatsList(statsList, HardcodedLocalizedTextManager.getLocalizedString("UINetworkDataStats61458308"), episodeStats.CamerasViewed, Mathf.RoundToInt(episodeStats.totalCameras));
		TryAddToStatsList(statsList, HardcodedLocalizedTextManager.getLocalizedString("UINetworkDataStats49946912"), episodeStats.GamesFound, Mathf.RoundToInt(episodeStats.totalGames));
		TryAddToStatsList(statsList, HardcodedLocalizedTextManager.getLocalizedString("UINetworkDataStats15085103"), episodeStats.BooksFound, Mathf.RoundToInt(episodeStats.totalBooks));

		TryAddToStatsList(statsList, HardcodedLocalizedTextManager.getLocalizedString("UINetworkDataStats91380248"), episodeStats.CompletedTapeNames.Count, Mathf.RoundToInt(episodeStats.totalTapes));
		TryAddToStatsList(statsList, HardcodedLocalizedTextManager.getLocalizedString("UINetworkDataStats32101992"), episodeStats.TVsWatched, Mathf.RoundToInt(episodeStats.totalTVs));
		TryAddToStatsList(statsList, HardcodedLocalizedTextManager.getLocalizedString("UINetworkDataStats7141340"), episodeStats.PetriDishDecoded, Mathf.RoundToInt(episodeStats.totalPetris));
		
		// The header is always added, so the list is never empty here.
		statsList[statsList.Count - 1].insertMoreSpaceBelow = true;
		return statsList;
	}

	List<UINetworkDataStats.Stats> GetSecondBlockList(StatTracker.EpisodeStats episodeStats)
	{
		List<UINetworkDataStats.Stats> statsList = new List<Stats>(7);
		statsList.Add(new Stats(HardcodedLocalizedTextManager.getLocalizedString("UINetworkDataStats46530612") + ":", string.Empty, false));
		// The five leading spaces indent these rows under the block header.
		TryAddToStatsList(statsList, "     " + HardcodedLocalizedTextManager.getLocalizedString("UINetworkDataStats45242564"), episodeStats.GeneralPOIScanned, Mathf.RoundToInt(episodeStats.totalGeneralPOI));
		TryAddToStatsList(statsList, "     " + HardcodedLocalizedTextManager.getLocalizedString("UINetworkDataStats82346488"), episodeStats.NewspaperRead, Mathf.RoundToInt(episodeStats.totalNews));
		TryAddToStatsList(statsList, "     " + HardcodedLocalizedTextManager.getLocalizedString("UINetworkDataStats57039972"), episodeStats.ComputersScanned, Mathf.RoundToInt(episodeStats.totalEMail));
		TryAddToStatsList(statsList, "     " + HardcodedLocalizedTextManager.getLocalizedString("UINetworkDataStats58933968"), episodeStats.VoicemailHeard, Mathf.RoundToInt(episodeStats.totalVoicemail));
		TryAddToStatsList(statsList, "     " + HardcodedLocalizedTextManager.getLocalizedString("UINetworkDataStats25607374"),  episodeStats.PostersViewed, Mathf.RoundToInt(episodeStats.totalPosters));
		TryAddToStatsList(statsList, "     " + HardcodedLocalizedTextManager.getLocalizedString("UINetworkDataStats67724688"), episodeStats.DevCommentaryHeard, Mathf.RoundToInt(episodeStats.totalDevCommentary));

		// If no row was added, the lone header is dropped and the block adds nothing.
		if (statsList.Count > 1)
		{
			statsList[statsList.Count - 1].insertMoreSpaceBelow = true;
		}
		else
		{
			statsList.Clear();
		}

		return statsList;
	}

	void TryAddToStatsList(List<UINetworkDataStats.Stats> statsList, string label, int current, int total)
	{
		if (total > 0)
		{
		statsList.Add(new Stats(label, string.Format("{0}/{1}", current, total), false));
	}
	}

	private string GetPlaytimeString()
	{
		return PlayTimeFormatter.FormatGameTime( ProgressionMgr.StatTracker.GetTotalGameTime(), "MO:ZA:RT", false );
	}

}
