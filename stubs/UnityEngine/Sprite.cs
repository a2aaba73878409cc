// Stand-in for UnityEngine.Sprite: an image asset that UI images and sprite renderers show; keeps its area of the texture.
namespace UnityEngine
{
	public class Sprite : Object
	{
		[SerializeField] Rect m_Rect;

		public Rect rect
		{
			get { return m_Rect; }
		}
	}
}
