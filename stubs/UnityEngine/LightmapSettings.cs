// Stand-in for UnityEngine.LightmapSettings: the scene's lightmap slots; no scene is baked, so none until set.
namespace UnityEngine
{
	public static class LightmapSettings
	{
		private static LightmapData[] s_Lightmaps = new LightmapData[0];

		public static LightmapData[] lightmaps
		{
			get { return (LightmapData[])s_Lightmaps.Clone(); }
			set { s_Lightmaps = value != null ? (LightmapData[])value.Clone() : new LightmapData[0]; }
		}
	}
}
