// Stand-in for UnityEngine.Screen: a fixed 1280x720 display that SetResolution resizes; nothing is shown.
namespace UnityEngine
{
	public static class Screen
	{
		private const int RefreshRate = 60;
		private static int s_Width = 1280;
		private static int s_Height = 720;

		public static int width
		{
			get { return s_Width; }
		}

		public static int height
		{
			get { return s_Height; }
		}

		public static bool fullScreen { get; set; } = true;

		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;

		public static Resolution currentResolution
		{
			get { return new Resolution { width = s_Width, height = s_Height, refreshRate = RefreshRate }; }
		}

		public static Resolution[] resolutions
		{
			get
			{
				return new Resolution[]
				{
					new Resolution { width = 1024, height = 768, refreshRate = RefreshRate },
					new Resolution { width = 1280, height = 720, refreshRate = RefreshRate },
					new Resolution { width = 1920, height = 1080, refreshRate = RefreshRate }
				};
			}
		}

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			// The size changes at once here. Unity applies a resolution change only after the
			// current frame ends.
			s_Width = width;
			s_Height = height;
			fullScreen = fullscreen;
		}
	}
}
