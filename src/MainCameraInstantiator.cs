using UnityEngine;

/// <summary>
/// Makes the level's main camera from the Resources prefab, or as a bare camera when there is none.
/// </summary>
public static class MainCameraInstantiator
{
	public const string MainCameraPrefabPath = "Prefabs/MainCamera";

	public static MainCamera Instantiate()
	{
		GameObject prefab = Resources.Load(MainCameraPrefabPath) as GameObject;
		GameObject cameraObject;
		if (prefab != null)
		{
			cameraObject = Object.Instantiate(prefab) as GameObject;
		}
		else
		{
			cameraObject = new GameObject("MainCamera", typeof(Camera), typeof(SmoothPerspectiveZoom), typeof(RepubliquePostFX));
		}
		cameraObject.tag = "MainCamera";
		MainCamera mainCamera = cameraObject.GetComponent<MainCamera>();
		if (mainCamera == null)
		{
			mainCamera = cameraObject.AddComponent<MainCamera>();
		}
		return mainCamera;
	}
}
