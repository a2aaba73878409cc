// Stand-in for UnityEngine.GUIContent: what a GUI element shows.
namespace UnityEngine
{
	public class GUIContent
	{
		private string m_Text;

		public GUIContent(string text)
		{
			m_Text = text;
		}

		public string text
		{
			get { return m_Text; }
			set { m_Text = value; }
		}
	}
}
