using UnityEngine;

/// <summary>
/// A scene event that reports an analytics event: its message is queued on the stat tracker and
/// sent with the next save.
/// </summary>
public class GameAnalyticsEvent : DynamicEvent
{
	/// <summary>
	/// One analytics event, named by its colon-separated hierarchy.
	/// </summary>
	public class EventMessage
	{
		private readonly string gameAnalyticsString;

		public EventMessage(string gameAnalyticsString)
		{
			this.gameAnalyticsString = gameAnalyticsString;
		}

		public string GameAnalyticsString
		{
			get { return gameAnalyticsString; }
		}

		public bool IsValid
		{
			get { return !string.IsNullOrEmpty(gameAnalyticsString); }
		}
	}

	[SerializeField]
	private string[] eventHierarchy = new string[0];

	public override void StartEvent()
	{
		if (GlobalSingletonWrapper<ProgressionMgr>.Instance != null && ProgressionMgr.StatTracker != null)
		{
			ProgressionMgr.StatTracker.QueueGameAnalyticsEventMessage(new EventMessage(AnalyticsManager.GetAnalyticsStringFromHierarchy(eventHierarchy)));
		}
	}
}
