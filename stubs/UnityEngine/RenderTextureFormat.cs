// Stand-in for UnityEngine.RenderTextureFormat: the pixel format of a render texture.
namespace UnityEngine
{
	public enum RenderTextureFormat
	{
		ARGB32 = 0,
		RGB565 = 4
	}
}
