// Stand-in for UnityEngine.GUIStyle: a GUI style; with no font, text is measured in fixed-size character cells.
namespace UnityEngine
{
	public sealed class GUIStyle
	{
		private const float kCharWidth = 7f;
		private const float kLineHeight = 16f;

		public Vector2 CalcSize(GUIContent content)
		{
			string text = content != null && content.text != null ? content.text : string.Empty;
			string[] lines = text.Split('\n');
			int longest = 0;
			foreach (string line in lines)
			{
				longest = Mathf.Max(longest, line.Length);
			}
			return new Vector2(longest * kCharWidth, lines.Length * kLineHeight);
		}
	}
}
