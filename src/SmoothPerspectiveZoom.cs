using UnityEngine;

/// <summary>
/// Eases the main camera's field of view toward a zoom target between the view's own field of view
/// (factor 0) and minFieldOfView (factor 1).
/// </summary>
[RequireComponent(typeof(Camera))]
public class SmoothPerspectiveZoom : MonoBehaviour
{
	[SerializeField]
	private float minFieldOfView = 15f;

	[Tooltip("How quickly the field of view closes on its target, per second.")]
	[SerializeField]
	private float smoothing = 8f;

	private Camera zoomCamera;
	private float baseFieldOfView;
	private float targetFieldOfView;
	private bool zooming;

	private void Awake()
	{
		zoomCamera = GetComponent<Camera>();
		baseFieldOfView = targetFieldOfView = zoomCamera.fieldOfView;
	}

	/// <summary>
	/// Takes the field of view of a newly active view as the unzoomed one.
	/// </summary>
	public void ResetZoom(float fieldOfView)
	{
		baseFieldOfView = targetFieldOfView = fieldOfView;
		zooming = false;
	}

	public void ZoomTo(float zoomFactor)
	{
		targetFieldOfView = Mathf.Lerp(baseFieldOfView, minFieldOfView, Mathf.Clamp01(zoomFactor));
		zooming = true;
	}

	/// <summary>
	/// Leaves the field of view where it is, so that others may set the projection.
	/// </summary>
	public void StopSmoothZoom()
	{
		zooming = false;
		targetFieldOfView = zoomCamera.fieldOfView;
	}

	/// <summary>
	/// 0 at the view's own field of view, 1 at the narrowest.
	/// </summary>
	public float GetZoomFactor()
	{
		return Mathf.InverseLerp(baseFieldOfView, minFieldOfView, zoomCamera.fieldOfView);
	}

	private void LateUpdate()
	{
		if (zooming)
		{
			zoomCamera.fieldOfView = Mathf.Lerp(zoomCamera.fieldOfView, targetFieldOfView, Mathf.Clamp01(smoothing * Time.unscaledDeltaTime));
			if (Mathf.Abs(zoomCamera.fieldOfView - targetFieldOfView) < 0.01f)
			{
				zoomCamera.fieldOfView = targetFieldOfView;
				zooming = false;
			}
		}
	}
}
