// Stand-in for UnityEngine.UI.Text: a UI element that shows a string (kept; nothing is drawn).
namespace UnityEngine.UI
{
	public class Text : Graphic
	{
		[SerializeField] string m_Text = "";

		public virtual string text
		{
			get { return m_Text; }
			set { m_Text = value ?? ""; }
		}
	}
}
