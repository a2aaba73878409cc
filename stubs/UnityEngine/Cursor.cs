// Stand-in for Unity's Cursor: whether the mouse pointer shows; nothing is drawn.
namespace UnityEngine
{
	public static class Cursor
	{
		public static bool visible { get; set; } = true;
	}
}
