// Stand-in for UnityEngine.SkinnedMeshRenderer: a skinned renderer's settings; nothing is drawn.
namespace UnityEngine
{
	public class SkinnedMeshRenderer : Renderer
	{
		private bool m_UpdateWhenOffscreen;

		public bool updateWhenOffscreen
		{
			get { return m_UpdateWhenOffscreen; }
			set { m_UpdateWhenOffscreen = value; }
		}
	}
}
