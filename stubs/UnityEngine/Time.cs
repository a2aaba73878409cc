// Stand-in for UnityEngine.Time: frame clock advanced by the engine loop stand-in.
namespace UnityEngine
{
	public static class Time
	{
		private const float StartFixedDeltaTime = 0.02f;
		private const float StartMaximumDeltaTime = 1f / 3f;

		private static float s_Time;
		private static float s_DeltaTime;
		private static float s_UnscaledTime;
		private static float s_UnscaledDeltaTime;
		private static float s_FixedTime;
		private static float s_TimeScale = 1f;
		private static float s_FixedDeltaTime = StartFixedDeltaTime;
		private static float s_MaximumDeltaTime = StartMaximumDeltaTime;
		private static int s_FrameCount;

		// While true (set by the loop around FixedUpdate), time and deltaTime report the fixed step.
		internal static bool inFixedTimeStep { get; set; }

		public static float time { get { return inFixedTimeStep ? s_FixedTime : s_Time; } }
		public static float deltaTime { get { return inFixedTimeStep ? s_FixedDeltaTime : s_DeltaTime; } }
		public static float unscaledTime { get { return s_UnscaledTime; } }
		public static float unscaledDeltaTime { get { return s_UnscaledDeltaTime; } }
		public static int frameCount { get { return s_FrameCount; } }
		// The loop's frames are real time: the clock that the game reads for real time runs with them.
		public static float realtimeSinceStartup { get { return s_UnscaledTime; } }

		public static float timeScale
		{
			get { return s_TimeScale; }
			set { s_TimeScale = value < 0f ? 0f : value; }
		}

		public static float fixedDeltaTime
		{
			get { return s_FixedDeltaTime; }
			set { s_FixedDeltaTime = value < 0.0001f ? 0.0001f : value; }
		}

		public static float maximumDeltaTime
		{
			get { return s_MaximumDeltaTime; }
			set { s_MaximumDeltaTime = value; }
		}

		// One frame of 'step' real seconds.
		internal static void Tick(float step)
		{
			s_UnscaledDeltaTime = step;
			s_UnscaledTime += step;
			s_DeltaTime = step * s_TimeScale;
			s_Time += s_DeltaTime;
			s_FrameCount++;
		}

		internal static void SetFixed(float fixedTime)
		{
			s_FixedTime = fixedTime;
		}

		internal static void Reset()
		{
			s_Time = 0f;
			s_DeltaTime = 0f;
			s_UnscaledTime = 0f;
			s_UnscaledDeltaTime = 0f;
			s_FixedTime = 0f;
			s_TimeScale = 1f;
			s_FixedDeltaTime = StartFixedDeltaTime;
			s_MaximumDeltaTime = StartMaximumDeltaTime;
			s_FrameCount = 0;
			inFixedTimeStep = false;
		}
	}
}
