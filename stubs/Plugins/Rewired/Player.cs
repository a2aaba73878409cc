// Stand-in for Rewired.Player: one player's input; no controller is connected, so no button is down and every axis reads 0.
using System.Collections.Generic;

namespace Rewired
{
	public class Player
	{
		private readonly int m_Id;
		private readonly string m_Name;
		private readonly ControllerHelper m_Controllers = new ControllerHelper();

		internal Player(int id, string name)
		{
			m_Id = id;
			m_Name = name;
		}

		public int id
		{
			get { return m_Id; }
		}

		public string name
		{
			get { return m_Name; }
		}

		public ControllerHelper controllers
		{
			get { return m_Controllers; }
		}

		public bool GetButton(string actionName)
		{
			return false;
		}

		public bool GetButton(int actionId)
		{
			return false;
		}

		public bool GetButtonPrev(int actionId)
		{
			return false;
		}

		public bool GetButtonDown(string actionName)
		{
			return false;
		}

		public bool GetButtonDown(int actionId)
		{
			return false;
		}

		public bool GetButtonUp(string actionName)
		{
			return false;
		}

		public bool GetButtonUp(int actionId)
		{
			return false;
		}

		public float GetButtonTimePressed(string actionName)
		{
			return 0f;
		}

		public bool GetNegativeButton(string actionName)
		{
			return false;
		}

		public bool GetNegativeButtonDown(string actionName)
		{
			return false;
		}

		public float GetNegativeButtonTimePressed(string actionName)
		{
			return 0f;
		}

		public float GetAxis(string actionName)
		{
			return 0f;
		}

		public float GetAxisRaw(string actionName)
		{
			return 0f;
		}

		public sealed class ControllerHelper
		{
			private readonly List<Controller> m_Controllers = new List<Controller>();
			private readonly List<Joystick> m_Joysticks = new List<Joystick>();
			private readonly MapHelper m_Maps = new MapHelper();

			internal ControllerHelper()
			{
			}

			public MapHelper maps
			{
				get { return m_Maps; }
			}

			/// <summary>
			/// Always 0 in this stub, since nothing adds a joystick; Rewired counts the joysticks
			/// assigned to the player.
			/// </summary>
			public int joystickCount
			{
				get { return m_Joysticks.Count; }
			}

			public IList<Joystick> Joysticks
			{
				get { return m_Joysticks.AsReadOnly(); }
			}

			// The index counts only the controllers of type T.
			public T GetController<T>(int index) where T : Controller
			{
				int found = 0;
				foreach (Controller controller in m_Controllers)
				{
					T typed = controller as T;
					if (typed != null && found++ == index)
					{
						return typed;
					}
				}
				return null;
			}

			public Controller GetLastActiveController()
			{
				return GetLastActiveController<Controller>();
			}

			// Null until some controller of type T has been used.
			public T GetLastActiveController<T>() where T : Controller
			{
				T last = null;
				foreach (Controller controller in m_Controllers)
				{
					T typed = controller as T;
					if (typed != null && typed.GetLastTimeActive(false) > 0f && (last == null || typed.GetLastTimeActive(false) > last.GetLastTimeActive(false)))
					{
						last = typed;
					}
				}
				return last;
			}
		}

		public sealed class MapHelper
		{
			private readonly List<ControllerMap> m_Maps = new List<ControllerMap>();

			internal MapHelper()
			{
			}

			/// <summary>
			/// The map list stays empty here, so this switches nothing; Rewired switches every map
			/// of that category that the player holds.
			/// </summary>
			public void SetMapsEnabled(bool state, string categoryName)
			{
				foreach (ControllerMap map in m_Maps)
				{
					if (map.categoryName == categoryName)
					{
						map.enabled = state;
					}
				}
			}

			public ControllerMap[] GetAllMaps()
			{
				return m_Maps.ToArray();
			}
		}
	}
}
