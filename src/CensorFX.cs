using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Camera image effect. It copies the frame, then draws each registered mesh with a material that
/// samples a downscaled, point-filtered copy of the scene, so the mesh area shows coarse blocks.
/// </summary>
[RequireComponent(typeof(Camera))]
public class CensorFX : MonoBehaviour
{
	private const int DEPTH_BUFFER = 0;
	private const string CENSOR_SHADER = "Custom/CensorFX";
	private const string FLIP_SHADER = "Custom/VerticalFlip";
	private const string RENDERERD_SCENE_PROPERTY_NAME = "_RenderedScene";

	private const float DEFAULT_SCALE_FACTOR = 0.125f;

	private const int MIN_TOTAL_PIXELS = 1;
	private const int MAX_TOTAL_PIXELS = 999999;
	
	private const string TOOLTIP_PIXELS_1 = "When the object taks up ";
	private const string TOOLTIP_PIXELS_2 = "% of the screen, pixelated with this many pixels.";
	private const string TOOLTIP_INDEPENDENT = "If checked, if there are multiple censored objects, they will be pixelated independently. This is more expensive since each object requires the texture to be at a different resolution.  If unchecked, all object will use the texture resolution needed by the object that is biggest on screen.";
	private const string TOOLTIP_ANGLE_THRESHOLD = "To determine the screen size of the object to be censored, the corners of its world space bounding box are converted to viewport space with the main camera.  If the angle between the vector from the center of the camera's near plane to the corner and camera's forward is greater than this angle, the point will be ignored for the test.  This is useful for fine tuning the look of the censorship if the camera gets within the bounding box of censored objects.";
	
	private Material _censorMaterial;
	private Material _flipMaterial;

	private Camera _camera;

	// Determines the resolution of the raw screen texture based on the camera's view of the object's bounding box.
	// This parameter is the texture resolution, in total pixels, at 1% screen space of the object.
	[SerializeField] [Tooltip(TOOLTIP_PIXELS_1 + "1" + TOOLTIP_PIXELS_2)]
	[Range(MIN_TOTAL_PIXELS, MAX_TOTAL_PIXELS)]
	private int _pixelsAtOnePercent = 150;

	[SerializeField] [Range(MIN_TOTAL_PIXELS, MAX_TOTAL_PIXELS)] [Tooltip(TOOLTIP_PIXELS_1 + "100" + TOOLTIP_PIXELS_2)]
	private int _pixelsAtOneHundredPercent = 600;

	[SerializeField]
	[Tooltip(TOOLTIP_ANGLE_THRESHOLD)]
	[Range(0.0f, 90.0f)]
	private float _worldPointAngleThreshold = 70.0f;

	// If there are multiple censored objects, they will each point
	// sample their respective portions of the screen.
	[Tooltip(TOOLTIP_INDEPENDENT)]
	[SerializeField]
	private bool _independentPixelation = true;

	/// <summary>
	/// Entries are keyed by Transform, so there is at most one entry per transform.
	/// </summary>
	private List<CensorMesh> _censorMeshesToDraw = new List<CensorMesh>();

	// Getters
	private Camera Camera
	{
		get
		{
			if (_camera == null)
			{
				_camera = GetComponent<Camera>();
			}
			return _camera;
		}
	}

	// Event functions
	private void OnEnable()
	{
		// Materials exist only while enabled. Because add and remove toggle enabled, OnRenderImage
		// runs only with materials present and at least one entry registered.
		_censorMaterial = new Material(Shader.Find(CENSOR_SHADER));
		_flipMaterial = new Material(Shader.Find(FLIP_SHADER));
	}

	private void OnDisable()
	{
		Destroy(_censorMaterial);
		_censorMaterial = null;

		Destroy(_flipMaterial);
		_flipMaterial = null;
	}

	// Functions for managing which meshes will get rendered
	public bool AddCensorMeshToRender(Transform meshRenderTransform, Mesh mesh, Collider collider)
	{
		if (mesh != null && meshRenderTransform != null && collider != null)
		{
			var toAdd = new CensorMesh(mesh, meshRenderTransform, collider);

			// A duplicate transform is rejected with false even if its mesh or collider differ.
			var contains = _censorMeshesToDraw.Exists(x => x.Transform == toAdd.Transform);

			if (!contains)
			{
				_censorMeshesToDraw.Add(toAdd);
				enabled = true;
				return true;
			}
		}

		return false;
	}

	public bool RemoveCensorMeshToRender(Transform transform)
	{
		if (transform != null)
		{
			var index = _censorMeshesToDraw.FindIndex(x => x.Transform == transform);
			if (index > -1)
			{
				_censorMeshesToDraw.RemoveAt(index);
				if (_censorMeshesToDraw.Count == 0)
				{
					enabled = false;
				}
				return true;
			}
		}

		return false;
	}

	private RenderTexture GetTempRenderTexture(float scaleFactor)
	{
		// The floor of 1 keeps the texture at least 1x1 when the scale factor rounds a side to
		// zero.
		var width = Mathf.Max(Mathf.RoundToInt(Screen.width * scaleFactor), MIN_TOTAL_PIXELS);
		var height = Mathf.Max(Mathf.RoundToInt(Screen.height * scaleFactor), MIN_TOTAL_PIXELS);
		var rt = RenderTexture.GetTemporary(width, height, DEPTH_BUFFER, RenderTextureFormat.ARGB32);
		// Point filtering keeps hard block edges when the small texture is stretched over the
		// mesh.
		rt.filterMode = FilterMode.Point;
		rt.wrapMode = TextureWrapMode.Clamp;
		rt.name = "Downsample * " + scaleFactor;
		return rt;
	}

	private void OnRenderImage(RenderTexture source, RenderTexture destination)
	{
		// The unmodified frame is copied first. If the shader lacks the property or nothing is
		// registered, the frame passes through unchanged.
		Graphics.Blit(source, destination);

		if (_censorMaterial.HasProperty(RENDERERD_SCENE_PROPERTY_NAME)
			&& _censorMeshesToDraw.Count > 0)
		{
			if (_independentPixelation)
				RenderCensorMeshes_IndependentTextureScale(source, destination);
			else
				RenderCensorMeshes_UniformTextureScale(source, destination);
		}
	}

	private void BlitFlipIfNeeded(RenderTexture originalSrc, RenderTexture originalDst, RenderTexture dst)
	{
		// If original destination is null, then we're directly drawing to the
		// back-buffer / screen, and so we have to eliminate the flip
		if (originalDst != null)
			Graphics.Blit(originalSrc, dst, _flipMaterial);
		else
			Graphics.Blit(originalSrc, dst);
	}

	/// <summary>
	/// Screen size is the fraction of viewport area. Example at 1920x1080 with 0.01: the object
	/// covers 20736 pixels and the target is 150. Scale is 150/20736 ≈ 0.0072, and its square root
	/// ≈ 0.085 gives a 163x92 texture. The object then spans about 150 texture pixels. A negative
	/// size uses the default 0.125.
	/// </summary>
	private float CalculateScaleFactorFromScreenSizeFraction(float censorMeshScreenSize)
	{
		var scaleFactor = 0.0f;

		if (censorMeshScreenSize >= 0.0f)
		{
			// If the mesh bounding rect is larger than the screen space...
			if (censorMeshScreenSize > 50.0f)
				censorMeshScreenSize = 50.0f;

			var pixelsInScreen = Mathf.RoundToInt(Screen.width * Screen.height * censorMeshScreenSize);

			// Lerp between the two points linearly, clamping the percentage
			var destinationPixels = MathAux.Lerp(0.01f, _pixelsAtOnePercent, 1.0f, _pixelsAtOneHundredPercent, Mathf.Clamp(censorMeshScreenSize, 0.01f, 1.0f));

			var scale = destinationPixels / pixelsInScreen;
			scaleFactor = Mathf.Sqrt(scale);
		}
		else
		{
			scaleFactor = DEFAULT_SCALE_FACTOR;
		}

		return scaleFactor;
	}

	private static void SetActiveRenderTexturePreserveMatrices(RenderTexture rt)
	{
		// Necessary for OnRenderImage, because pushing and popping matrix without setting a new view matrix
		// causes warning messages.
		GL.PushMatrix();
		RenderTexture.active = rt;
		GL.PopMatrix();
	}

	private void RenderCensorMeshes_IndependentTextureScale(RenderTexture src, RenderTexture dst)
	{
		// Update the square distances to each censored mesh
		UpdateCensorMeshSqrDistsToCamera();

		// Sort the meshes so the meshes that are farthest away get drawn first
		_censorMeshesToDraw.Sort(CensorMesh.CompareSqrDistToCamera);

		// Iterate through the censor meshes in order
		for (var i = _censorMeshesToDraw.Count - 1; i >= 0; i--)
		{	// Loop backwards so the farthest meshes get drawn first
			var censorMesh = _censorMeshesToDraw[i];

			// The threshold is stored in degrees and converted to radians here.
			var scaleFactor = CalculateScaleFactorFromScreenSizeFraction(censorMesh.CalculateScreenSizeFraction(this.Camera, (Mathf.PI / 180.0f) * _worldPointAngleThreshold));

			// Don't bother rendering if it's going to be full resolution
			if (scaleFactor < 1.0f)
			{
				// Each mesh gets its own temporary texture sized to its own screen share. The
				// texture is released right after the immediate draw.
				var tempRT = GetTempRenderTexture(scaleFactor);

				// Scene copy goes into the small texture. The flip depends on whether the final
				// target is an intermediate texture or the screen.
				BlitFlipIfNeeded(src, dst, tempRT);
				_censorMaterial.SetTexture(RENDERERD_SCENE_PROPERTY_NAME, tempRT);

				// Do this if using Graphics.DrawMeshNow to avoid unnecessary strangeness,
				// although this does generate from my experiments - there's a visual artifact in the lower right corner of the screen
				// This does use more memory, because we need an additional texture in memory and also at the higher resolution at which
				// we use to draw on, but this is roughly an acceptable, one-time
				// cost for what we're doing.
				SetActiveRenderTexturePreserveMatrices(dst);
				// Pass must be set after the render target switch and before DrawMeshNow, which
				// uses the currently set pass.
				_censorMaterial.SetPass(0);

				// We don't need to clear the render texture - it's drawn with default state color which is blank and unshadowed

				// Drawing the mesh with a material property block does NOT get batched in a DX11 graphics debugger because of the UNITY_INSTANCING_ENABLED preprocessor variable.
				// Instead of fooling around with that, we'll just draw the mesh NOW
				Graphics.DrawMeshNow(censorMesh.Mesh, censorMesh.Transform.localToWorldMatrix);

				RenderTexture.ReleaseTemporary(tempRT);
			}
		}
	}

	private void UpdateCensorMeshSqrDistsToCamera()
	{
		for (var i = 0; i < _censorMeshesToDraw.Count; i++)
		{
			_censorMeshesToDraw[i].UpdateSqrDistToCamera(Camera);
		}
	}

	private void RenderCensorMeshes_UniformTextureScale(RenderTexture src, RenderTexture dst)
	{
		// First determine the largest screen size
		var scaleFactor = DetermineUniformScaleFactor();
			
		// Don't bother rendering if it's going to be full resolution
		if (scaleFactor < 1.0f)
		{
			var tempRT = GetTempRenderTexture(scaleFactor);

			BlitFlipIfNeeded(src, dst, tempRT);
			_censorMaterial.SetTexture(RENDERERD_SCENE_PROPERTY_NAME, tempRT);

			// Do this if using Graphics.DrawMeshNow to avoid unnecessary strangeness,
			// although this does generate from my experiments - there's a visual artifact in the lower right corner of the screen
			// This does use more memory, because we need an additional texture in memory and also at the higher resolution at which
			// we use to draw on, but this is roughly an acceptable, one-time
			// cost for what we're doing.
			SetActiveRenderTexturePreserveMatrices(dst);
			_censorMaterial.SetPass(0);

			// We don't need to clear the render texture - it's drawn with default state color which is blank and unshadowed

			// Draw all of the meshes with the single material
			for (var i = 0; i < _censorMeshesToDraw.Count; i++)
			{
				var censorMesh = _censorMeshesToDraw[i];
				Graphics.DrawMeshNow(censorMesh.Mesh, censorMesh.Transform.localToWorldMatrix);
			}

			RenderTexture.ReleaseTemporary(tempRT);
		}
	}

	private float DetermineUniformScaleFactor()
	{
		// Starting at negative infinity means that if every mesh reports -1, the default scale
		// factor is used. The list is non-empty here because OnRenderImage checks the count.
		var largestScreenSize = Mathf.NegativeInfinity;
		for (var i = 0; i < _censorMeshesToDraw.Count; i++)
		{
			var screenSizeFraction = _censorMeshesToDraw[i].CalculateScreenSizeFraction(Camera, (Mathf.PI / 180.0f) * _worldPointAngleThreshold);
			if (screenSizeFraction > largestScreenSize)
				largestScreenSize = screenSizeFraction;
		}
		return CalculateScaleFactorFromScreenSizeFraction(largestScreenSize);
	}

	// Helper class
	private class CensorMesh
	{
		public CensorMesh(Mesh mesh, Transform transform, Collider collider)
		{
			Mesh = mesh;
			Transform = transform;
			Collider = collider;
		}

		public Mesh Mesh { get; set; }
		public Transform Transform { get; set; }
		public Collider Collider { get; set; }
		public float SqrDistToCamera { get; private set; }

		/// <summary>
		/// Returns viewport width times height, a fraction of screen area, or -1 when the bounds
		/// cannot be computed for this camera.
		/// </summary>
		public float CalculateScreenSizeFraction(Camera camera, float angleThreshold)
		{
			float censorMeshScreenSize;
			var bodyBounds = Collider.bounds;
			Bounds? viewportBounds = CameraUtils.Viewport.CalculateBounds(camera, bodyBounds, false, angleThreshold);
			
			if (viewportBounds.HasValue)
			{
				censorMeshScreenSize = viewportBounds.Value.size.x * viewportBounds.Value.size.y;
			}
			else
			{
				censorMeshScreenSize = -1.0f;
			}

			return censorMeshScreenSize;
		}

		public void UpdateSqrDistToCamera(Camera camera)
		{
			SqrDistToCamera = Vector3.SqrMagnitude(Transform.position - camera.transform.position);
		}

		/// <summary>
		/// Nulls sort first and the rest ascend by squared distance, so the nearest mesh is last.
		/// </summary>
		public static int CompareSqrDistToCamera(CensorMesh lhs, CensorMesh rhs)
		{
			if (lhs == null)
			{
				if (rhs == null)
				{
					return 0;
				}
				
				return -1;
			}
			
			if (rhs == null)
			{
				return 1;
			}
			
			return lhs.SqrDistToCamera.CompareTo(rhs.SqrDistToCamera);
		}
	}
}
