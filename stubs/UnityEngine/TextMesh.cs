// Stand-in for UnityEngine.TextMesh: 3D text that keeps its string, colour and font (nothing is drawn).
namespace UnityEngine
{
	public class TextMesh : Component
	{
		[SerializeField] string m_Text = "";
		[SerializeField] Color m_Color = Color.white;
		[SerializeField] Font m_Font;

		public string text
		{
			get { return m_Text; }
			set { m_Text = value; }
		}

		public Color color
		{
			get { return m_Color; }
			set { m_Color = value; }
		}

		public Font font
		{
			get { return m_Font; }
			set { m_Font = value; }
		}
	}
}
