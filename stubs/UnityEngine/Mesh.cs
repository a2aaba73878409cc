// Stand-in for UnityEngine.Mesh: vertex and triangle data, with bounds, normals and combining computed for real.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Mesh : Object
	{
		Vector3[] m_Vertices = new Vector3[0];
		Vector3[] m_Normals = new Vector3[0];
		Vector2[] m_UV = new Vector2[0];
		Color[] m_Colors = new Color[0];
		int[] m_Triangles = new int[0];
		Bounds m_Bounds;

		public Vector3[] vertices
		{
			get { return (Vector3[])m_Vertices.Clone(); }
			set { m_Vertices = value != null ? (Vector3[])value.Clone() : new Vector3[0]; RecalculateBounds(); }
		}

		public Vector3[] normals
		{
			get { return (Vector3[])m_Normals.Clone(); }
			set { m_Normals = value != null ? (Vector3[])value.Clone() : new Vector3[0]; }
		}

		public Vector2[] uv
		{
			get { return (Vector2[])m_UV.Clone(); }
			set { m_UV = value != null ? (Vector2[])value.Clone() : new Vector2[0]; }
		}

		public Color[] colors
		{
			get { return (Color[])m_Colors.Clone(); }
			set { m_Colors = value != null ? (Color[])value.Clone() : new Color[0]; }
		}

		public int[] triangles
		{
			get { return (int[])m_Triangles.Clone(); }
			// This stub stores the indices without checking them against the vertex count, whereas
			// Unity rejects a triangle array that refers to vertices out of range.
			set { m_Triangles = value != null ? (int[])value.Clone() : new int[0]; }
		}

		public Bounds bounds
		{
			get { return m_Bounds; }
			set { m_Bounds = value; }
		}

		public void RecalculateBounds()
		{
			if (m_Vertices.Length == 0)
			{
				m_Bounds = new Bounds(Vector3.zero, Vector3.zero);
				return;
			}
			Bounds b = new Bounds(m_Vertices[0], Vector3.zero);
			foreach (Vector3 v in m_Vertices)
				b.Encapsulate(v);
			m_Bounds = b;
		}

		/// Each vertex gets the average of the faces around it, weighted by their area.
		public void RecalculateNormals()
		{
			Vector3[] sums = new Vector3[m_Vertices.Length];
			for (int i = 0; i + 2 < m_Triangles.Length; i += 3)
			{
				int a = m_Triangles[i], b = m_Triangles[i + 1], c = m_Triangles[i + 2];
				Vector3 face = Vector3.Cross(m_Vertices[b] - m_Vertices[a], m_Vertices[c] - m_Vertices[a]);
				sums[a] += face;
				sums[b] += face;
				sums[c] += face;
			}
			for (int i = 0; i < sums.Length; i++)
				sums[i] = sums[i].normalized;
			m_Normals = sums;
		}

		/// Appends the given meshes, moved by their matrices when useMatrices is set, as one set of triangles.
		public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
		{
			List<Vector3> vertices = new List<Vector3>();
			List<Vector3> normals = new List<Vector3>();
			List<Vector2> uv = new List<Vector2>();
			List<Color> colors = new List<Color>();
			List<int> triangles = new List<int>();
			bool withNormals = true, withUV = true, withColors = true;
			// This stub ignores mergeSubMeshes and always writes every instance into one triangle
			// list, whereas Unity, when it is false, keeps each instance as its own submesh.
			foreach (CombineInstance ci in combine)
			{
				Mesh m = ci.mesh;
				if (m == null)
					continue;
				int n = m.m_Vertices.Length;
				withNormals &= m.m_Normals.Length == n;
				withUV &= m.m_UV.Length == n;
				withColors &= m.m_Colors.Length == n;
			}
			foreach (CombineInstance ci in combine)
			{
				Mesh m = ci.mesh;
				if (m == null)
					continue;
				int offset = vertices.Count;
				Matrix4x4 matrix = ci.transform;
				for (int i = 0; i < m.m_Vertices.Length; i++)
				{
					vertices.Add(useMatrices ? matrix.MultiplyPoint3x4(m.m_Vertices[i]) : m.m_Vertices[i]);
					if (withNormals)
						normals.Add(useMatrices ? matrix.MultiplyVector(m.m_Normals[i]).normalized : m.m_Normals[i]);
					if (withUV)
						uv.Add(m.m_UV[i]);
					if (withColors)
						colors.Add(m.m_Colors[i]);
				}
				foreach (int t in m.m_Triangles)
					triangles.Add(t + offset);
			}
			m_Vertices = vertices.ToArray();
			m_Normals = normals.ToArray();
			m_UV = uv.ToArray();
			m_Colors = colors.ToArray();
			m_Triangles = triangles.ToArray();
			RecalculateBounds();
		}
	}
}
