// Stand-in for UnityEngine.OcclusionPortal: whether a portal lets the occlusion culler see through; nothing is culled.
namespace UnityEngine
{
	public sealed class OcclusionPortal : Component
	{
		private bool m_Open = true;

		public bool open
		{
			get { return m_Open; }
			set { m_Open = value; }
		}
	}
}
