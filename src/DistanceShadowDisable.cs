/*
 * Turns a light's shadows off, and the light too if alsoDisableLight is set, while the active
 * camera is out of range. It restores the original shadow mode when the camera is in range, when
 * there is no camera, or on disable. On platforms outside enabledPlatforms the component destroys
 * itself.
 */
using UnityEngine;


[RequireComponent( typeof( Light ) )]
public class DistanceShadowDisable : MonoBehaviour {

	[SerializeField]
	public bool alsoDisableLight = false;

	[SerializeField]
	public float maxDistance = 10;

	private Light myLight;
	private LightShadows originalShadows;
	[SerializeField]
	private PlatformVersioningSystem.BuildPlatformFlags enabledPlatforms = PlatformVersioningSystem.BuildPlatformFlags.PS4;

	void OnEnable() {
		if (PlatformVersioningSystem.BuildPlatformUtil.ShouldExistOnPlatform( enabledPlatforms, PlatformVersioningSystem.BuildPlatformUtil.GetPlatform() )) {
			BioCamManager.OnCameraSwitch += BioCamManager_OnCameraSwitch;
			myLight = GetComponent<Light>();
			originalShadows = myLight.shadows;
			BioCamManager_OnCameraSwitch( null, BioCamManager.Instance.ActiveBioCam );
		} else {
			Destroy( this );
		}
	}

	private void OnDisable() {
		// Same platform check as OnEnable, since on other platforms nothing was subscribed and
		// myLight was never fetched.
		if (PlatformVersioningSystem.BuildPlatformUtil.ShouldExistOnPlatform( enabledPlatforms, PlatformVersioningSystem.BuildPlatformUtil.GetPlatform() )) {
			BioCamManager.OnCameraSwitch -= BioCamManager_OnCameraSwitch;
			myLight.shadows = originalShadows;
		}
	}

	private void BioCamManager_OnCameraSwitch( BioCam previous, BioCam active ) {
		if (BioCamManager.Instance.ActiveIBioCam != null) {
			// Checked only on camera switches and on enable, using squared distances: maxDistance
			// 10 gives 100, so a camera 8 units away (64) keeps shadows.
			if ((BioCamManager.Instance.ActiveIBioCam.Position - transform.position).sqrMagnitude < (maxDistance * maxDistance)) {
				myLight.enabled = true;
				myLight.shadows = originalShadows;
			} else {
				myLight.enabled = !alsoDisableLight;
				myLight.shadows = LightShadows.None;
			}
		} else {
			myLight.shadows = originalShadows;
		}
	}
}
