// Stand-in for UnityEngine.AnimationClip: a clip asset's length and wrap mode (its curves move nothing here).
namespace UnityEngine
{
	public class AnimationClip : Object
	{
		[SerializeField] float m_Length;
		[SerializeField] WrapMode m_WrapMode;

		public float length
		{
			get { return m_Length; }
		}

		public WrapMode wrapMode
		{
			get { return m_WrapMode; }
			set { m_WrapMode = value; }
		}
	}
}
