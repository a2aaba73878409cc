using UnityEngine;

/// <summary>
/// A free-flying debug camera on the main camera. While enabled and in active use it keeps
/// BioCamManager from placing the camera.
/// </summary>
public class FlyCam : MonoBehaviour
{
	public bool enable;

	private bool inActiveUse;

	/// <summary>
	/// True while the main camera is being flown by hand.
	/// </summary>
	public static bool ActiveOnMainCamera()
	{
		Camera mainCamera = BioCamManager.Instance != null ? BioCamManager.Instance.MainCamera : null;
		FlyCam flyCam = mainCamera != null ? mainCamera.GetComponent<FlyCam>() : null;
		return flyCam != null && flyCam.enable && flyCam.inActiveUse;
	}

	public void SetInActiveUse(bool inUse)
	{
		inActiveUse = inUse;
	}
}
