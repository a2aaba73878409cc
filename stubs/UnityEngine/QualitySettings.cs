// Stand-in for UnityEngine.QualitySettings: keeps the settings it is given; nothing is rendered with them.
namespace UnityEngine
{
	public static class QualitySettings
	{
		private static readonly string[] s_Names = { "MO_S0", "MO_S1", "MO_S2", "MO_S3", "PC_S0", "PC_S1", "PC_S2", "PC_S3" };
		private static int s_Level;

		public static string[] names
		{
			get { return (string[])s_Names.Clone(); }
		}

		/// <summary>
		/// Only the index is stored here and the other properties keep their values, unlike Unity,
		/// which applies the chosen level's settings to them.
		/// </summary>
		public static void SetQualityLevel(int index, bool applyExpensiveChanges)
		{
			if (index >= 0 && index < s_Names.Length)
			{
				s_Level = index;
			}
		}

		public static ColorSpace activeColorSpace
		{
			get { return ColorSpace.Gamma; }
		}

		public static int vSyncCount { get; set; } = 1;
		public static int masterTextureLimit { get; set; }
		public static AnisotropicFiltering anisotropicFiltering { get; set; } = AnisotropicFiltering.Enable;
		public static int maximumLODLevel { get; set; }
		public static float lodBias { get; set; } = 1f;
		public static bool softVegetation { get; set; }
		public static BlendWeights blendWeights { get; set; } = BlendWeights.FourBones;
		public static bool billboardsFaceCameraPosition { get; set; }
		public static int particleRaycastBudget { get; set; } = 256;
	}
}
