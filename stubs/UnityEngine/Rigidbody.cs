// Stand-in for UnityEngine.Rigidbody: a body's settings; no physics engine simulates it.
namespace UnityEngine
{
	public class Rigidbody : Component
	{
		private bool m_IsKinematic;
		private bool m_FreezeRotation;

		public bool isKinematic
		{
			get { return m_IsKinematic; }
			set { m_IsKinematic = value; }
		}

		public bool freezeRotation
		{
			get { return m_FreezeRotation; }
			set { m_FreezeRotation = value; }
		}
	}
}
