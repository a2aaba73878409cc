// Stand-in for UnityEngine.ControllerColliderHit: what a CharacterController touched in a move (never sent here).
namespace UnityEngine
{
	public class ControllerColliderHit
	{
		private Collider m_Collider;

		public Collider collider
		{
			get { return m_Collider; }
		}

		public GameObject gameObject
		{
			get { return m_Collider != null ? m_Collider.gameObject : null; }
		}
	}
}
