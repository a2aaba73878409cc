// Stand-in for UnityEngine.AnimatorStateInfo: the state an Animator layer was last sent to, and its normalized time.
namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		readonly int m_Hash;
		readonly float m_NormalizedTime;

		internal AnimatorStateInfo(int hash, float normalizedTime)
		{
			m_Hash = hash;
			m_NormalizedTime = normalizedTime;
		}

		public int shortNameHash
		{
			get { return m_Hash; }
		}

		public int tagHash
		{
			get { return 0; }
		}

		public float normalizedTime
		{
			get { return m_NormalizedTime; }
		}

		public float length
		{
			get { return 0f; }
		}

		public bool loop
		{
			get { return false; }
		}
	}
}
