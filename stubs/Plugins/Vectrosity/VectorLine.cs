// Stand-in for Vectrosity's VectorLine: a line keeps its points, colours, material, width and camera setup, and draws nothing.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Vectrosity
{
	public class VectorLine
	{
		static Camera s_Camera;
		static RenderTexture s_RenderTexture;

		public static event Action<Camera> OnNewCameraSet;

		string m_Name;
		bool m_IsPoints;
		Vector2[] m_Points2;
		Vector3[] m_Points3;
		Color[] m_Colors;
		Material m_Material;
		float m_LineWidth;
		internal Transform drawTransform;

		public int layer { get; set; }

		protected VectorLine(bool isPoints, string name, Vector2[] points, Material material, float width)
			: this(isPoints, name, points, null, null, material, width) {}
		protected VectorLine(bool isPoints, string name, Vector2[] points, Color[] colors, Material material, float width)
			: this(isPoints, name, points, null, colors, material, width) {}
		protected VectorLine(bool isPoints, string name, Vector2[] points, Color color, Material material, float width)
			: this(isPoints, name, points, null, Fill(color, points == null ? 0 : points.Length), material, width) {}
		protected VectorLine(bool isPoints, string name, Vector3[] points, Material material, float width)
			: this(isPoints, name, null, points, null, material, width) {}
		protected VectorLine(bool isPoints, string name, Vector3[] points, Color[] colors, Material material, float width)
			: this(isPoints, name, null, points, colors, material, width) {}
		protected VectorLine(bool isPoints, string name, Vector3[] points, Color color, Material material, float width)
			: this(isPoints, name, null, points, Fill(color, points == null ? 0 : points.Length), material, width) {}

		public VectorLine(string name, Vector3[] points, Color color, Material material, float width)
			: this(false, name, null, points, Fill(color, points == null ? 0 : points.Length), material, width) {}

		VectorLine(bool isPoints, string name, Vector2[] points2, Vector3[] points3, Color[] colors, Material material, float width)
		{
			m_IsPoints = isPoints;
			m_Name = name;
			m_Points2 = points2;
			m_Points3 = points3;
			m_Colors = colors;
			m_Material = material;
			m_LineWidth = width;
		}

		/// <summary>
		/// Gives one colour per point, while Vectrosity sizes a line's colour array by its segments
		/// (half the point count for a discrete line), so arrays built here are longer than the
		/// library's.
		/// </summary>
		static Color[] Fill(Color color, int count)
		{
			Color[] colors = new Color[count];
			for (int n = 0; n < count; n++)
				colors[n] = color;
			return colors;
		}

		public static void SetCamera3D(Camera camera)
		{
			s_Camera = camera;
			if (OnNewCameraSet != null)
				OnNewCameraSet(camera);
		}

		public static bool HasCameraBeenSet()
		{
			return s_Camera != null;
		}

		/// Points the line camera at the texture (null for the screen) and returns the camera, or null when none is set.
		public static Camera SetCameraRenderTexture(RenderTexture renderTexture)
		{
			s_RenderTexture = renderTexture;
			if (s_Camera == null)
				return null;
			s_Camera.targetTexture = renderTexture;
			return s_Camera;
		}

		/// <summary>
		/// Only clears the draw transform and the reference, while Vectrosity's Destroy also
		/// destroys the GameObject that holds the line's mesh.
		/// </summary>
		public static void Destroy(ref VectorLine line)
		{
			if (line != null)
				line.drawTransform = null;
			line = null;
		}

		/// Reads little-endian floats, three to a point; a length that is not a whole number of points is refused.
		public static Vector3[] BytesToVector3Array(byte[] bytes)
		{
			if (bytes.Length % 12 != 0)
			{
				Debug.LogError("VectorLine.BytesToVector3Array: the length is not a multiple of 12");
				return null;
			}
			Vector3[] points = new Vector3[bytes.Length / 12];
			for (int n = 0, b = 0; n < points.Length; n++, b += 12)
				points[n] = new Vector3(BitConverter.ToSingle(bytes, b), BitConverter.ToSingle(bytes, b + 4), BitConverter.ToSingle(bytes, b + 8));
			return points;
		}

		/// Replaces the points with the mesh's edges, each edge once, as pairs of points.
		public void MakeWireframe(Mesh mesh)
		{
			Vector3[] vertices = mesh.vertices;
			int[] triangles = mesh.triangles;
			HashSet<long> seen = new HashSet<long>();
			List<Vector3> points = new List<Vector3>();
			for (int t = 0; t + 2 < triangles.Length; t += 3)
			{
				for (int e = 0; e < 3; e++)
				{
					int a = triangles[t + e];
					int b = triangles[t + (e + 1) % 3];
					long key = a < b ? ((long)a << 32) | (uint)b : ((long)b << 32) | (uint)a;
					if (!seen.Add(key))
						continue;
					points.Add(vertices[a]);
					points.Add(vertices[b]);
				}
			}
			m_Points2 = null;
			m_Points3 = points.ToArray();
			if (m_Colors != null && m_Colors.Length > 0)
				m_Colors = Fill(m_Colors[0], m_Points3.Length);
		}

		public void Draw3DAuto(Transform transform)
		{
			drawTransform = transform;
		}
	}
}
