// Stand-in for UnityEngine.GUI: immediate-mode GUI calls; nothing is drawn and nothing is clicked, the tint is kept.
namespace UnityEngine
{
	public static class GUI
	{
		private static Color s_Color = Color.white;
		private static GUISkin s_Skin;

		public static Color color
		{
			get { return s_Color; }
			set { s_Color = value; }
		}

		public static GUISkin skin
		{
			get
			{
				if (s_Skin == null)
				{
					s_Skin = ScriptableObject.CreateInstance<GUISkin>();
				}
				return s_Skin;
			}
			set { s_Skin = value; }
		}

		public static void DrawTexture(Rect position, Texture image)
		{
		}

		public static void Label(Rect position, string text)
		{
		}

		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect)
		{
			return scrollPosition;
		}

		public static void EndScrollView(bool handleScrollWheel)
		{
		}
	}
}
