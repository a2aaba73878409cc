// Stand-in for UnityEngine.CharacterController: Move carries the transform by the motion; no physics engine, so nothing blocks it.
namespace UnityEngine
{
	public class CharacterController : Collider
	{
		private Vector3 m_Center = Vector3.zero;
		private float m_Radius = 0.5f;
		private float m_Height = 2f;
		private Vector3 m_Velocity = Vector3.zero;

		public Vector3 center
		{
			get { return m_Center; }
			set { m_Center = value; }
		}

		public float radius
		{
			get { return m_Radius; }
			set { m_Radius = value; }
		}

		public float height
		{
			get { return m_Height; }
			set { m_Height = value; }
		}

		// The last move divided by the frame time it was made in.
		public Vector3 velocity
		{
			get { return m_Velocity; }
		}

		public CollisionFlags Move(Vector3 motion)
		{
			transform.position += motion;
			float dt = Time.deltaTime;
			m_Velocity = dt > 0f ? motion / dt : Vector3.zero;
			return CollisionFlags.None;
		}

		protected override Bounds GetWorldBounds()
		{
			Vector3 size = new Vector3(m_Radius * 2f, Mathf.Max(m_Height, m_Radius * 2f), m_Radius * 2f);
			return LocalBoxToWorld(m_Center, size);
		}
	}
}
