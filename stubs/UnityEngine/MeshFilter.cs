// Stand-in for UnityEngine.MeshFilter: holds the mesh a MeshRenderer draws.
namespace UnityEngine
{
	public class MeshFilter : Component
	{
		private Mesh m_SharedMesh;
		private bool m_OwnsMesh;

		public Mesh sharedMesh
		{
			get { return m_SharedMesh; }
			set
			{
				m_SharedMesh = value;
				m_OwnsMesh = false;
			}
		}

		// Reading gives this filter its own copy of the shared mesh, made once.
		public Mesh mesh
		{
			get
			{
				if (m_SharedMesh != null && !m_OwnsMesh)
				{
					m_SharedMesh = Object.Instantiate(m_SharedMesh);
					m_OwnsMesh = true;
				}
				return m_SharedMesh;
			}
			set
			{
				m_SharedMesh = value;
				m_OwnsMesh = true;
			}
		}

		// A copy does not own the original's mesh copy.
		internal override void ResetCopy()
		{
			base.ResetCopy();
			m_OwnsMesh = false;
		}
	}
}
