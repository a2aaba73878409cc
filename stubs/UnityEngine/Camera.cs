// Stand-in for UnityEngine.Camera: draws nothing, keeps its settings and maps points between world, viewport and screen for real.
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		private float m_FieldOfView = 60f;
		private bool m_Orthographic;
		private float m_OrthographicSize = 5f;
		private float m_NearClipPlane = 0.3f;
		private float m_FarClipPlane = 1000f;
		private Rect m_Rect = new Rect(0f, 0f, 1f, 1f);
		private float m_Aspect = -1f;
		private bool m_HasProjection;
		private Matrix4x4 m_Projection;

		public float fieldOfView
		{
			get { return m_FieldOfView; }
			set { m_FieldOfView = value; }
		}

		public bool orthographic
		{
			get { return m_Orthographic; }
			set { m_Orthographic = value; }
		}

		public float orthographicSize
		{
			get { return m_OrthographicSize; }
			set { m_OrthographicSize = value; }
		}

		public float nearClipPlane
		{
			get { return m_NearClipPlane; }
			set { m_NearClipPlane = value; }
		}

		public float farClipPlane
		{
			get { return m_FarClipPlane; }
			set { m_FarClipPlane = value; }
		}

		public float depth { get; set; }
		public int cullingMask { get; set; } = -1;
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
		public RenderingPath renderingPath { get; set; } = RenderingPath.UsePlayerSettings;
		public bool useOcclusionCulling { get; set; } = true;
		public RenderTexture targetTexture { get; set; }

		// The viewport rectangle, normalized to the screen.
		public Rect rect
		{
			get { return m_Rect; }
			set { m_Rect = value; }
		}

		public Rect pixelRect
		{
			// Always scaled by the screen size, where Unity uses the size of targetTexture when
			// one is set, so screen conversions differ for a camera that draws into a texture.
			get { return new Rect(m_Rect.x * Screen.width, m_Rect.y * Screen.height, m_Rect.width * Screen.width, m_Rect.height * Screen.height); }
		}

		public int pixelWidth
		{
			get { return (int)(m_Rect.width * Screen.width); }
		}

		public int pixelHeight
		{
			get { return (int)(m_Rect.height * Screen.height); }
		}

		// Width over height; follows the viewport until it is set.
		public float aspect
		{
			get
			{
				if (m_Aspect > 0f)
				{
					return m_Aspect;
				}
				// Like pixelRect, this uses the screen size even when targetTexture is set.
				float h = m_Rect.height * Screen.height;
				return h > 0f ? m_Rect.width * Screen.width / h : 1f;
			}
			set { m_Aspect = value; }
		}

		public void ResetAspect()
		{
			m_Aspect = -1f;
		}

		// Built from the camera's settings until it is set.
		public Matrix4x4 projectionMatrix
		{
			get { return m_HasProjection ? m_Projection : BuildProjection(); }
			set
			{
				m_Projection = value;
				m_HasProjection = true;
			}
		}

		// World to camera space; the camera looks down its negative z axis.
		public Matrix4x4 worldToCameraMatrix
		{
			get
			{
				Matrix4x4 m = Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse;
				m.m20 = -m.m20;
				m.m21 = -m.m21;
				m.m22 = -m.m22;
				m.m23 = -m.m23;
				return m;
			}
		}

		public Matrix4x4 cameraToWorldMatrix
		{
			get { return worldToCameraMatrix.inverse; }
		}

		// The first enabled camera on an active object tagged "MainCamera".
		public static Camera main
		{
			get
			{
				foreach (Object o in FindObjectsOfType(typeof(Camera)))
				{
					Camera cam = (Camera)o;
					if (cam.enabled && cam.CompareTag("MainCamera"))
					{
						return cam;
					}
				}
				return null;
			}
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 view = worldToCameraMatrix.MultiplyPoint3x4(position);
			Vector4 clip = projectionMatrix * new Vector4(view.x, view.y, view.z, 1f);
			float w = clip.w != 0f ? clip.w : 1f;
			return new Vector3((clip.x / w + 1f) * 0.5f, (clip.y / w + 1f) * 0.5f, -view.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			return ViewportToScreenPoint(WorldToViewportPoint(position));
		}

		// z is the distance in front of the camera.
		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			Vector3 near;
			Vector3 far;
			Unproject(position, out near, out far);
			float t = far.z != near.z ? (-position.z - near.z) / (far.z - near.z) : 0f;
			return cameraToWorldMatrix.MultiplyPoint3x4(near + (far - near) * t);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return ViewportToWorldPoint(ScreenToViewportPoint(position));
		}

		public Ray ViewportPointToRay(Vector3 position)
		{
			Vector3 near;
			Vector3 far;
			Unproject(position, out near, out far);
			Matrix4x4 toWorld = cameraToWorldMatrix;
			Vector3 origin = toWorld.MultiplyPoint3x4(near);
			return new Ray(origin, toWorld.MultiplyPoint3x4(far) - origin);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			return ViewportPointToRay(ScreenToViewportPoint(position));
		}

		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			Rect r = pixelRect;
			return new Vector3(r.width != 0f ? (position.x - r.x) / r.width : 0f, r.height != 0f ? (position.y - r.y) / r.height : 0f, position.z);
		}

		public Vector3 ViewportToScreenPoint(Vector3 position)
		{
			Rect r = pixelRect;
			return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z);
		}

		public void CopyFrom(Camera other)
		{
			m_FieldOfView = other.m_FieldOfView;
			m_Orthographic = other.m_Orthographic;
			m_OrthographicSize = other.m_OrthographicSize;
			m_NearClipPlane = other.m_NearClipPlane;
			m_FarClipPlane = other.m_FarClipPlane;
			m_Rect = other.m_Rect;
			m_Aspect = other.m_Aspect;
			m_HasProjection = other.m_HasProjection;
			m_Projection = other.m_Projection;
			depth = other.depth;
			cullingMask = other.cullingMask;
			clearFlags = other.clearFlags;
			backgroundColor = other.backgroundColor;
			renderingPath = other.renderingPath;
			useOcclusionCulling = other.useOcclusionCulling;
			targetTexture = other.targetTexture;
			transform.position = other.transform.position;
			transform.rotation = other.transform.rotation;
		}

		/// <summary>
		/// Draws nothing here, where Unity renders the camera into its target at once; the
		/// replacement shader calls below are likewise ignored.
		/// </summary>
		public void Render()
		{
		}

		public void RenderWithShader(Shader shader, string replacementTag)
		{
		}

		public void SetReplacementShader(Shader shader, string replacementTag)
		{
		}

		public void ResetReplacementShader()
		{
		}

		// The points in camera space on the near and far planes under a viewport point.
		private void Unproject(Vector3 viewport, out Vector3 near, out Vector3 far)
		{
			Matrix4x4 inverse = projectionMatrix.inverse;
			float x = viewport.x * 2f - 1f;
			float y = viewport.y * 2f - 1f;
			near = inverse.MultiplyPoint(new Vector3(x, y, -1f));
			far = inverse.MultiplyPoint(new Vector3(x, y, 1f));
		}

		private Matrix4x4 BuildProjection()
		{
			float n = m_NearClipPlane;
			float f = m_FarClipPlane;
			Matrix4x4 m = new Matrix4x4();
			if (m_Orthographic)
			{
				float h = m_OrthographicSize;
				float w = h * aspect;
				m.m00 = 1f / w;
				m.m11 = 1f / h;
				m.m22 = -2f / (f - n);
				m.m23 = -(f + n) / (f - n);
				m.m33 = 1f;
			}
			else
			{
				float cot = 1f / Mathf.Tan(m_FieldOfView * 0.5f * Mathf.Deg2Rad);
				m.m00 = cot / aspect;
				m.m11 = cot;
				m.m22 = -(f + n) / (f - n);
				m.m23 = -2f * f * n / (f - n);
				m.m32 = -1f;
			}
			return m;
		}
	}
}
