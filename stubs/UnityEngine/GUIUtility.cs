// Stand-in for UnityEngine.GUIUtility: GUI helpers; the GUI draws nothing, so its matrix is not kept.
namespace UnityEngine
{
	public static class GUIUtility
	{
		public static void RotateAroundPivot(float angle, Vector2 pivotPoint)
		{
		}
	}
}
