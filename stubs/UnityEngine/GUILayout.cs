// Stand-in for UnityEngine.GUILayout: auto-laid-out GUI calls; nothing is drawn and no button is ever clicked.
namespace UnityEngine
{
	public static class GUILayout
	{
		public static void BeginArea(Rect screenRect)
		{
		}

		public static void EndArea()
		{
		}

		public static void Label(string text, params GUILayoutOption[] options)
		{
		}

		public static bool Button(string text, params GUILayoutOption[] options)
		{
			return false;
		}

		public static GUILayoutOption MaxHeight(float maxHeight)
		{
			return new GUILayoutOption(maxHeight);
		}
	}
}
