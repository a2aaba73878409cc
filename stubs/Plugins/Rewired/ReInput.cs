// Stand-in for Rewired.ReInput: the input system's entry point; players by name and id, action ids by name, its clock.
using System.Collections.Generic;

namespace Rewired
{
	public static class ReInput
	{
		private static readonly PlayerHelper s_Players = new PlayerHelper();
		private static readonly MappingHelper s_Mapping = new MappingHelper();
		private static readonly TimeHelper s_Time = new TimeHelper();

		public static PlayerHelper players
		{
			get { return s_Players; }
		}

		public static MappingHelper mapping
		{
			get { return s_Mapping; }
		}

		public static TimeHelper time
		{
			get { return s_Time; }
		}

		public sealed class PlayerHelper
		{
			// The game's one player, "Hope", has id 0.
			private readonly List<Player> m_Players = new List<Player> { new Player(0, "Hope") };

			internal PlayerHelper()
			{
			}

			public Player GetPlayer(int playerId)
			{
				foreach (Player player in m_Players)
				{
					if (player.id == playerId)
					{
						return player;
					}
				}
				return null;
			}

			public Player GetPlayer(string name)
			{
				foreach (Player player in m_Players)
				{
					if (player.name == name)
					{
						return player;
					}
				}
				return null;
			}
		}

		public sealed class MappingHelper
		{
			private readonly Dictionary<string, int> m_ActionIds = new Dictionary<string, int>();

			internal MappingHelper()
			{
			}

			// Each action name gets its own id the first time it is asked for, and keeps it.
			public int GetActionId(string actionName)
			{
				if (actionName == null)
				{
					return -1;
				}
				int id;
				if (!m_ActionIds.TryGetValue(actionName, out id))
				{
					id = m_ActionIds.Count;
					m_ActionIds.Add(actionName, id);
				}
				return id;
			}
		}

		public sealed class TimeHelper
		{
			internal TimeHelper()
			{
			}

			public float unscaledTime
			{
				get { return UnityEngine.Time.unscaledTime; }
			}

			public float unscaledDeltaTime
			{
				get { return UnityEngine.Time.unscaledDeltaTime; }
			}
		}
	}
}
