// Stand-in for UnityEngine.GL: low-level graphics calls; no renderer, so nothing is done.
namespace UnityEngine
{
	public static class GL
	{
		public static void PushMatrix()
		{
		}

		public static void PopMatrix()
		{
		}
	}
}
