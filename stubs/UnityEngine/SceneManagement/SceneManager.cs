// Stand-in for UnityEngine.SceneManagement.SceneManager: loads on a later frame; a single load destroys all but DontDestroyOnLoad and DontSave objects. Creates no objects.
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		private static Scene s_ActiveScene = new Scene(string.Empty);
		private static int s_PendingLoads;

		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

		internal static bool isLoading
		{
			get { return s_PendingLoads > 0; }
		}

		public static Scene GetActiveScene()
		{
			return s_ActiveScene;
		}

		// The load happens at the start of the next frame.
		public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
		{
			s_PendingLoads++;
			EngineLoop.AddStep(() =>
			{
				s_PendingLoads--;
				Load(sceneName, mode);
				return true;
			});
		}

		// Reaches 0.9 on the next frame and loads on the frame after, once allowSceneActivation is true.
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
		{
			AsyncOperation operation = new AsyncOperation(false);
			s_PendingLoads++;
			EngineLoop.AddStep(() =>
			{
				if (operation.progress < 0.9f || !operation.allowSceneActivation)
				{
					operation.progress = 0.9f;
					return false;
				}
				s_PendingLoads--;
				Load(sceneName, mode);
				operation.progress = 1f;
				operation.isDone = true;
				return true;
			});
			return operation;
		}

		private static void Load(string sceneName, LoadSceneMode mode)
		{
			Scene scene = new Scene(sceneName);
			if (mode == LoadSceneMode.Single)
			{
				foreach (Object o in Object.LiveObjects())
				{
					GameObject go = o as GameObject;
					if (!ReferenceEquals(go, null) && !go.m_Destroyed && ReferenceEquals(go.m_Transform.m_Parent, null) && !go.m_DontDestroyOnLoad && (go.hideFlags & HideFlags.DontSave) != HideFlags.DontSave)
					{
						go.DestroyNow();
					}
				}
				s_ActiveScene = scene;
				EngineLoop.SendToAll("OnLevelWasLoaded", scene.buildIndex);
			}
			UnityAction<Scene, LoadSceneMode> handler = sceneLoaded;
			if (handler != null)
			{
				handler(scene, mode);
			}
		}

		internal static void Reset()
		{
			s_ActiveScene = new Scene(string.Empty);
			s_PendingLoads = 0;
		}
	}
}
