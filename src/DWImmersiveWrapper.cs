using UnityEngine;

/// <summary>
/// Wraps the java functions of DWImmersiveMode to allow calls from Unity to java.
/// </summary>
public class DWImmersiveWrapper : MonoBehaviour {

	// The MonoBehaviour gameobject instance that will be persisted in the scene.
	private static DWImmersiveWrapper instance = null;

	// Creates the persistent helper object on first use.
	private static void Init() {
		
		// If this is the first time this function is called create a GameObject 
		// to contain this script component and make it persist between scenes.
		if ( instance == null ) {
			instance = new GameObject("DWImmersiveMode").AddComponent<DWImmersiveWrapper>();
			// Without this a scene load would destroy the object, and later resumes would no
			// longer reapply immersive mode.
			DontDestroyOnLoad(instance.gameObject);
		}
	}

	public static void EnterImmersiveMode() {
		Init();
		if (instance != null)
		{
			// Reuses the resume handler directly, so the first request and every later resume go
			// through the same native call.
			instance.OnApplicationPause(false);
		}
	}

	void OnApplicationPause(bool pausing) {
		// Only call this function when resuming.
		if (!pausing) {
			// resuming, set immersive mode again via android plugin
			try {
				using ( 
					AndroidJavaClass dwObject = new AndroidJavaClass("com.bratara.SnapshotsForUnity.DWImmersive")
				) {
					dwObject.CallStatic("EnterImmersiveMode");
				}
			}
			catch (AndroidJavaException) {
				// if there is an exception, it just means this function is being called on a platform without the android java object.
				// so just continue
			}
		}
	}
}
