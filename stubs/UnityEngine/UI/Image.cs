// Stand-in for UnityEngine.UI.Image: a UI element that shows a sprite (kept; nothing is drawn).
namespace UnityEngine.UI
{
	public class Image : Graphic
	{
		[SerializeField] Sprite m_Sprite;

		public Sprite sprite
		{
			get { return m_Sprite; }
			set { m_Sprite = value; }
		}
	}
}
