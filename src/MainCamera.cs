using UnityEngine;

/// <summary>
/// The one camera the level is seen through. BioCamManager places it at the active view and copies
/// that view's camera settings onto it.
/// </summary>
[RequireComponent(typeof(Camera))]
public class MainCamera : MonoBehaviour
{
	private static MainCamera instance;

	public static MainCamera Instance { get { return instance; } }

	public Camera Camera { get; private set; }
	public RepubliquePostFX RepubliquePostFX { get; private set; }
	public SmoothPerspectiveZoom SmoothPerspectiveZoom { get; private set; }
	public MonochromeFilter MonochromeFilter { get; private set; }
	public Voice Voice { get; private set; }

	private Shader replacementShader;
	private string replacementTag;

	private void Awake()
	{
		instance = this;
		Camera = GetComponent<Camera>();
		RepubliquePostFX = GetComponent<RepubliquePostFX>();
		SmoothPerspectiveZoom = GetComponent<SmoothPerspectiveZoom>();
		MonochromeFilter = GetComponent<MonochromeFilter>();
		Voice = GetComponentInChildren<Voice>();
	}

	private void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}

	/// <summary>
	/// Squared distance from the main camera; infinite while there is none.
	/// </summary>
	public static float SqrMagnitude(Vector3 position)
	{
		return instance != null ? (position - instance.transform.position).sqrMagnitude : float.PositiveInfinity;
	}

	/// <summary>
	/// Takes the lens of the view's own camera.
	/// </summary>
	public void ApplyCameraSettingsToMainCamera(Camera source)
	{
		Camera.fieldOfView = source.fieldOfView;
		Camera.nearClipPlane = source.nearClipPlane;
		Camera.farClipPlane = source.farClipPlane;
		Camera.orthographic = source.orthographic;
		Camera.orthographicSize = source.orthographicSize;
		if (SmoothPerspectiveZoom != null)
		{
			SmoothPerspectiveZoom.ResetZoom(source.fieldOfView);
		}
	}

	public void SetReplacementShader(Shader shader, string tag)
	{
		replacementShader = shader;
		replacementTag = tag;
		Camera.SetReplacementShader(shader, tag);
	}

	public void ResetReplacementShader()
	{
		replacementShader = null;
		replacementTag = null;
		Camera.ResetReplacementShader();
	}

	public void GetReplacementData(out Shader shader, out string tag)
	{
		shader = replacementShader;
		tag = replacementTag;
	}
}
