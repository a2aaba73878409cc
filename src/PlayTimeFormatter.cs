/*
 * Turns playtime seconds from the stat tracker into "hh:mm:ss:cc" text, either for the whole game
 * or for one chapter. Each path reads the seconds, or -1 when there is no tracker or no stats, and
 * passes them to FormatGameTime with a fixed per-chapter fallback string that is returned instead
 * of a time when the value is unusable.
 */
using System;


public static class PlayTimeFormatter
{
	static readonly string[] Secret = { "10:91:11:12", "29:71:14:11", "61:08:10:51", "18:10:11:15", "11:61:11:10", "09:71:21:00" };

	/// <summary>
	/// CH1 to CH5 map to the first five entries; any other chapter, including Global, gets the
	/// sixth.
	/// </summary>
	static string GetSecret(ProgressionDatabase.EChapter episode)
	{
		switch (episode) {
		case ProgressionDatabase.EChapter.CH1:
			return Secret[0];
		case ProgressionDatabase.EChapter.CH2:
			return Secret[1];
		case ProgressionDatabase.EChapter.CH3:
			return Secret[2];
		case ProgressionDatabase.EChapter.CH4:
			return Secret[3];
		case ProgressionDatabase.EChapter.CH5:
			return Secret[4];
		default:
			return Secret[5];
		}
	}

	public static string GetTotalGameTime()
	{
		var time = ProgressionMgr.StatTracker != null ? ProgressionMgr.StatTracker.GetTotalGameTime() : -1;

		return FormatGameTime(time, GetSecret(ProgressionDatabase.EChapter.Global));
	}

	public static string GetEpisodeGameTime()
	{
		// Falls back to Global when no ProgressionMgr instance exists, which selects the sixth
		// fallback string.
		var episode = GlobalSingletonWrapper<ProgressionMgr>.Instance != null ? GlobalSingletonWrapper<ProgressionMgr>.Instance.CurrentChapter : ProgressionDatabase.EChapter.Global;

		return GetEpisodeGameTime(episode);
	}

	public static string GetEpisodeGameTime(ProgressionDatabase.EChapter episode)
	{
		double time = -1;

		if (ProgressionMgr.StatTracker != null) {
			var stats = ProgressionMgr.StatTracker.GetEpisodeStats(episode);
			if (stats != null)
				time = stats.Playtime;
		}

		return FormatGameTime(time, GetSecret(episode));
	}

	public static string FormatGameTime(double time, string secret, bool centiseconds = true)
	{
		// Out-of-range values are rejected here because TimeSpan.FromSeconds would throw on them.
		if(double.IsNaN(time) || double.IsInfinity(time) || time <= System.TimeSpan.MinValue.TotalSeconds || time >= System.TimeSpan.MaxValue.TotalSeconds)
			return secret;

		TimeSpan TimeSpan = TimeSpan.FromSeconds(time);

		// Format times bigger than 100 hours as secrets
		if (time < 0 || TimeSpan.TotalHours >= 100)
			return secret;

		// Hours are truncated total hours, so 90061.5 seconds gives "25:01:01:50".
		if (centiseconds)
			return string.Format("{0:00}:{1:00}:{2:00}:{3:00}", Math.Truncate(TimeSpan.TotalHours), TimeSpan.Minutes, TimeSpan.Seconds, TimeSpan.Milliseconds / 10);
		else
			return string.Format("{0:00}:{1:00}:{2:00}", Math.Truncate(TimeSpan.TotalHours), TimeSpan.Minutes, TimeSpan.Seconds);
	}
}
