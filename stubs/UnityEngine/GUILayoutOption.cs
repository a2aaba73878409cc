// Stand-in for UnityEngine.GUILayoutOption: one layout constraint passed to GUILayout.
namespace UnityEngine
{
	public sealed class GUILayoutOption
	{
		internal readonly float maxHeight;

		internal GUILayoutOption(float maxHeight)
		{
			this.maxHeight = maxHeight;
		}
	}
}
