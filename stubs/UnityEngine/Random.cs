// Stand-in for UnityEngine.Random: one seeded System.Random underneath.
namespace UnityEngine
{
	public static class Random
	{
		private static System.Random s_Random = new System.Random(System.Environment.TickCount);

		public static void InitState(int seed)
		{
			// A seed repeats its sequence here, but System.Random gives other numbers than Unity's
			// own generator does for the same seed.
			s_Random = new System.Random(seed);
		}

		// 0 to 1, both inclusive.
		public static float value { get { return s_Random.Next(0, 16777217) / 16777216f; } }

		public static float Range(float min, float max) { return min + (max - min) * value; }

		// min inclusive, max exclusive; min when max <= min.
		public static int Range(int min, int max)
		{
			if (max <= min)
				return min;
			return s_Random.Next(min, max);
		}

		public static Vector3 onUnitSphere
		{
			get
			{
				float z = Range(-1f, 1f);
				float angle = Range(0f, 2f * Mathf.PI);
				float r = Mathf.Sqrt(1f - z * z);
				return new Vector3(r * Mathf.Cos(angle), r * Mathf.Sin(angle), z);
			}
		}

		public static Vector3 insideUnitSphere
		{
			get { return onUnitSphere * Mathf.Pow(value, 1f / 3f); }
		}

		public static Quaternion rotation
		{
			get
			{
				Vector4 v;
				do
				{
					v = new Vector4(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
				}
				while (v.sqrMagnitude > 1f || v.sqrMagnitude < 1E-06f);
				v.Normalize();
				return new Quaternion(v.x, v.y, v.z, v.w);
			}
		}
	}
}
