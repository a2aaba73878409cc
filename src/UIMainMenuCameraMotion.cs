/*
 * Moves the main menu camera between fixed local positions with iTween and fits its field of view
 * to the screen shape. Awake fills in the positions, Start adjusts the field of view, and each
 * public Motion method tweens to one position over the given duration.
 */
using UnityEngine;

public class UIMainMenuCameraMotion : MonoBehaviour
{
private Vector3 zoomOutPosition;
    private Vector3 iOSoptionZoomPosition;
	private Vector3 PCOptionZoomPosition;
    private Vector3 creditZoomPosition;
		private Vector3 bundleZoomPosition;

    // Use this for initialization
    void Awake()
    {
        zoomOutPosition = new Vector3(2780.0f, 520.0f, 3400.0f);
        iOSoptionZoomPosition = new Vector3(3114.0f, 758.0f, 4814.0f);
		PCOptionZoomPosition = new Vector3(3105.0f, 758.0f, 5008.0f);
        creditZoomPosition = new Vector3(2777f, 532f, 5000f);
		bundleZoomPosition = new Vector3(3105f, 532f, 4820f);
		// On PS4 the non-mobile options view uses a different position; mobile platforms use the
		// iOS position in MotionZoomInOption.
		if (PlatformVersioningSystem.BuildPlatformUtil.GetPlatform() == PlatformVersioningSystem.BuildPlatform.PS4)
		{
			PCOptionZoomPosition = new Vector3(2777f, 532f, 5008f);
		}
    }

	void Start()
	{
		RemapAspectRatio();
	}
		
    void StartMotionZoom(Vector3 target, float duration)
    {
        // Each call starts a new tween of this object's local position, with quartic ease-in-out
        // and no delay.
        iTween.MoveTo(gameObject, iTween.Hash(
                "position", target,
                "islocal", true,
                "time", duration,
                "delay", 0,
                "easetype", iTween.EaseType.easeInOutQuart
            )
        );
    }

    public void MotionZoomInOption(float duration)
    {
    	Vector3 optionZoomPosition = PlatformVersioningSystem.BuildPlatformUtil.IsMobilePlatform()
	                                 ? iOSoptionZoomPosition
	                                 : PCOptionZoomPosition;
    	StartMotionZoom(optionZoomPosition, duration);
    }

    public void MotionZoomInCredit(float duration)
    {
        StartMotionZoom(creditZoomPosition, duration);
    }

		public void MotionZoomInBandle(float duration)
		{
			StartMotionZoom(bundleZoomPosition, duration);
		}

    public void MotionZoomOut(float duration)
    {
        StartMotionZoom(zoomOutPosition, duration);
    }

	public void RemapAspectRatio()
	{
		if(GetComponent<Camera>() != null)
		{
			float currentRatio = (float)Screen.height/(float)Screen.width;
			// Maps the height/width ratio onto 0..1 between 9:16 and 3:4. For example, 1080/1920 =
			// 0.5625 gives 0 and a 22 degree view, and 0.75 gives 1 and 28 degrees. Mathf.Lerp
			// clamps, so wider screens stay at 22 and taller ones at 28.
			float ratioToUse = (currentRatio - 0.5625f) / 0.1875f;
			GetComponent<Camera>().fieldOfView = Mathf.Lerp(22f, 28f, ratioToUse);
		}
	}
}
