// Stand-in for UnityEngine.Gizmos: editor debug drawing; nothing is drawn, the color is kept.
namespace UnityEngine
{
	public static class Gizmos
	{
		private static Color s_Color = Color.white;

		public static Color color
		{
			get { return s_Color; }
			set { s_Color = value; }
		}

		public static void DrawCube(Vector3 center, Vector3 size)
		{
		}

		public static void DrawWireCube(Vector3 center, Vector3 size)
		{
		}
	}
}
