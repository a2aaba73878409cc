// Stand-in for UnityEngine.LightmapData: the textures of one lightmap slot.
namespace UnityEngine
{
	public sealed class LightmapData
	{
		private Texture2D m_Near;
		private Texture2D m_Far;

		public Texture2D lightmapNear
		{
			get { return m_Near; }
			set { m_Near = value; }
		}

		public Texture2D lightmapFar
		{
			get { return m_Far; }
			set { m_Far = value; }
		}
	}
}
