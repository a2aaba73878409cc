// Stand-in for UnityEngine.Texture2D: an image asset of a given size (no pixels are drawn).
namespace UnityEngine
{
	public class Texture2D : Texture
	{
		public Texture2D(int width, int height)
		{
			m_Width = width;
			m_Height = height;
		}
	}
}
