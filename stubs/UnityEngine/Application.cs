// Stand-in for UnityEngine.Application: paths, platform facts and the log callback of a plain desktop player.
using System;
using System.IO;

namespace UnityEngine
{
	public static partial class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		public static event LogCallback logMessageReceived;

		internal static bool HasLogCallbacks { get { return logMessageReceived != null; } }

		internal static void CallLogCallbacks(string condition, string stackTrace, LogType type)
		{
			LogCallback callback = logMessageReceived;
			if (callback != null)
				callback(condition, stackTrace, type);
		}

		// The folder named by UNITY_PERSISTENT_DATA_PATH, else "persistent" in the temp folder; created on use.
		public static string persistentDataPath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
				if (string.IsNullOrEmpty(path))
					path = Path.Combine(Path.GetTempPath(), "persistent");
				Directory.CreateDirectory(path);
				return path;
			}
		}

		public static string temporaryCachePath
		{
			get
			{
				string path = Path.Combine(Path.GetTempPath(), "temporaryCache");
				Directory.CreateDirectory(path);
				return path;
			}
		}

		public static string dataPath { get { return Path.Combine(AppContext.BaseDirectory, "Data"); } }

		public static RuntimePlatform platform { get; internal set; } = RuntimePlatform.LinuxPlayer;

		public static bool isPlaying { get { return true; } }
		public static bool isEditor { get { return false; } }

		public static SystemLanguage systemLanguage { get; internal set; } = SystemLanguage.English;
		public static NetworkReachability internetReachability { get; internal set; } = NetworkReachability.NotReachable;

		public static string version { get; internal set; } = "1.0";
		public static string identifier { get; internal set; } = string.Empty;

		public static int targetFrameRate { get; set; } = -1;

		public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.BelowNormal;

		// Set by Quit; the host decides what to do with it.
		internal static bool quitRequested { get; set; }

		public static event Action quitting;

		public static void Quit()
		{
			quitRequested = true;
			quitting?.Invoke();
		}

		// No browser here: the URL goes to the log.
		public static void OpenURL(string url)
		{
			Debug.Log("OpenURL " + url);
		}

		// Level loading (LoadLevel*, loadedLevel*, isLoadingLevel) goes in a second part, Application.LevelLoading.cs.
	}
}
