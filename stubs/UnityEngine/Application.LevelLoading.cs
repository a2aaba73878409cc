// Stand-in for UnityEngine.Application, second part: the old level loading, done by SceneManager.
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static partial class Application
	{
		// The last level loaded without Additive.
		public static string loadedLevelName
		{
			get { return SceneManager.GetActiveScene().name; }
		}

		public static bool isLoadingLevel
		{
			get { return SceneManager.isLoading; }
		}

		public static void LoadLevel(string name)
		{
			SceneManager.LoadScene(name, LoadSceneMode.Single);
		}

		public static void LoadLevelAdditive(string name)
		{
			SceneManager.LoadScene(name, LoadSceneMode.Additive);
		}

		public static AsyncOperation LoadLevelAdditiveAsync(string levelName)
		{
			return SceneManager.LoadSceneAsync(levelName, LoadSceneMode.Additive);
		}
	}
}
