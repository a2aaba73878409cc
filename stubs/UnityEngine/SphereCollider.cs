// Stand-in for UnityEngine.SphereCollider: a sphere's center and radius; no physics engine.
namespace UnityEngine
{
	public class SphereCollider : Collider
	{
		private Vector3 m_Center = Vector3.zero;
		private float m_Radius = 0.5f;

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

		protected override Bounds GetWorldBounds()
		{
			Vector3 scale = transform.lossyScale;
			float worldRadius = m_Radius * Mathf.Max(Mathf.Abs(scale.x), Mathf.Max(Mathf.Abs(scale.y), Mathf.Abs(scale.z)));
			return new Bounds(transform.TransformPoint(m_Center), Vector3.one * (worldRadius * 2f));
		}
	}
}
