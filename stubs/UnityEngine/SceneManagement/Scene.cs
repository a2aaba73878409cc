// Stand-in for UnityEngine.SceneManagement.Scene: a loaded scene, known by its name (no scene content is written).
namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		private readonly string m_Name;

		internal Scene(string name)
		{
			m_Name = name;
		}

		public string name
		{
			get { return m_Name ?? string.Empty; }
		}

		// Without build settings a scene named "N" has index N; any other name has -1.
		public int buildIndex
		{
			get
			{
				int index;
				return int.TryParse(m_Name, out index) ? index : -1;
			}
		}
	}
}
