// Stand-in for UnityEngine.LineRenderer: keeps the line's points; nothing is drawn.
namespace UnityEngine
{
	public class LineRenderer : Renderer
	{
		private Vector3[] m_Positions = new Vector3[0];

		public void SetVertexCount(int count)
		{
			System.Array.Resize(ref m_Positions, Mathf.Max(0, count));
		}

		public void SetPosition(int index, Vector3 position)
		{
			m_Positions[index] = position;
		}
	}
}
