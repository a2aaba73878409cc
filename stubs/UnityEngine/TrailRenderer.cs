// Stand-in for UnityEngine.TrailRenderer: a trail's settings; nothing is drawn.
namespace UnityEngine
{
	public class TrailRenderer : Renderer
	{
		private float m_Time = 5f;

		public float time
		{
			get { return m_Time; }
			set { m_Time = value; }
		}
	}
}
