// Stand-in for UnityEngine.CapsuleCollider: a capsule's center, radius, height and axis; no physics engine.
namespace UnityEngine
{
	public class CapsuleCollider : Collider
	{
		private Vector3 m_Center = Vector3.zero;
		private float m_Radius = 0.5f;
		private float m_Height = 2f;
		private int m_Direction = 1;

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

		// The capsule's axis: 0 X, 1 Y, 2 Z.
		public int direction
		{
			get { return m_Direction; }
			set { m_Direction = value; }
		}

		protected override Bounds GetWorldBounds()
		{
			Vector3 size = Vector3.one * (m_Radius * 2f);
			size[m_Direction] = Mathf.Max(m_Height, m_Radius * 2f);
			return LocalBoxToWorld(m_Center, size);
		}
	}
}
