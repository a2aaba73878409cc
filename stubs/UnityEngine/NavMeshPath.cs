// Stand-in for UnityEngine.NavMeshPath: the corners of a calculated path and its status.
namespace UnityEngine
{
	public sealed class NavMeshPath
	{
		private Vector3[] m_Corners = new Vector3[0];
		private NavMeshPathStatus m_Status = NavMeshPathStatus.PathInvalid;

		public Vector3[] corners
		{
			get { return (Vector3[])m_Corners.Clone(); }
		}

		public NavMeshPathStatus status
		{
			get { return m_Status; }
		}

		internal void SetStraight(Vector3 start, Vector3 end)
		{
			m_Corners = new Vector3[] { start, end };
			m_Status = NavMeshPathStatus.PathComplete;
		}
	}
}
