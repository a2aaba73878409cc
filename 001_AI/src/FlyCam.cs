using UnityEngine;

/// <summary>
/// A free-flying debug camera on the main camera. While enabled and in active use it moves the
/// camera with the movement axes and keeps BioCamManager from placing it.
/// </summary>
public class FlyCam : MonoBehaviour
{
	public bool enable;

	[SerializeField]
	private float speed = 10f;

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

	private void Update()
	{
		if (enable && inActiveUse)
		{
			Vector3 move = new Vector3(Input.GetAxis("Horizontal"), 0f, Input.GetAxis("Vertical"));
			transform.position += transform.rotation * move * speed * Time.unscaledDeltaTime;
		}
	}
}
