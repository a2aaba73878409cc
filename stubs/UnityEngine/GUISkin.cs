// Stand-in for UnityEngine.GUISkin: the styles of the immediate-mode GUI.
namespace UnityEngine
{
	public sealed class GUISkin : ScriptableObject
	{
		private GUIStyle m_Label = new GUIStyle();

		public GUIStyle label
		{
			get { return m_Label; }
			set { m_Label = value; }
		}
	}
}
