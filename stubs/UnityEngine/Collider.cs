// Stand-in for UnityEngine.Collider: a collider's settings and world bounds; no physics engine, so rays never hit it.
namespace UnityEngine
{
	public class Collider : Component
	{
		private bool m_Enabled = true;

		public bool enabled
		{
			get { return m_Enabled; }
			set { m_Enabled = value; }
		}

		public Bounds bounds
		{
			get { return GetWorldBounds(); }
		}

		public Vector3 ClosestPointOnBounds(Vector3 position)
		{
			Bounds b = bounds;
			Vector3 min = b.min;
			Vector3 max = b.max;
			return new Vector3(Mathf.Clamp(position.x, min.x, max.x), Mathf.Clamp(position.y, min.y, max.y), Mathf.Clamp(position.z, min.z, max.z));
		}

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = default(RaycastHit);
			return false;
		}

		protected virtual Bounds GetWorldBounds()
		{
			return new Bounds(transform.position, Vector3.zero);
		}

		// The world-space box around a local box (center, size) carried by this object's transform.
		protected Bounds LocalBoxToWorld(Vector3 center, Vector3 size)
		{
			Vector3 half = size * 0.5f;
			Bounds result = new Bounds(transform.TransformPoint(center), Vector3.zero);
			for (int i = 0; i < 8; i++)
			{
				Vector3 corner = new Vector3((i & 1) == 0 ? -half.x : half.x, (i & 2) == 0 ? -half.y : half.y, (i & 4) == 0 ? -half.z : half.z);
				result.Encapsulate(transform.TransformPoint(center + corner));
			}
			return result;
		}
	}
}
