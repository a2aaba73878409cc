// Stand-in for UnityEngine.Light: a light's settings; nothing is lit.
namespace UnityEngine
{
	public class Light : Behaviour
	{
		private LightShadows m_Shadows = LightShadows.None;

		public LightShadows shadows
		{
			get { return m_Shadows; }
			set { m_Shadows = value; }
		}
	}
}
