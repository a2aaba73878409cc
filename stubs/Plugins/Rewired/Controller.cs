// Stand-in for Rewired.Controller: an input device; none is ever connected here.
namespace Rewired
{
	public class Controller
	{
		private readonly string m_Name;

		internal Controller(string name)
		{
			m_Name = name;
		}

		public string name
		{
			get { return m_Name; }
		}

		public bool GetAnyButton()
		{
			return false;
		}

		// 0: no element of the controller has ever been used.
		public float GetLastTimeActive(bool useRawValues)
		{
			return 0f;
		}
	}
}
