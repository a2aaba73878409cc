/*
 * On init, instantiates optional correction prefabs from Resources and parents them under this
 * singleton: an image-correction camera on desktop and console builds, and a UI colour-space
 * corrector when the active colour space is linear.
 */
using UnityEngine;
using PlatformVersioningSystem;

public class ImageCorrectionManager : GlobalSingletonWrapper<ImageCorrectionManager>
{
	#region Constants
	
	private const string IMAGE_CORRECTION_PREFAB_NAME = "ImageCorrectionCamera";
	
	private const string UI_COLOR_SPACE_CORRECTION_PREFAB_NAME = "UIColorSpaceCorrector";
	
	#endregion
	
	#region Members
	
	private Camera _imageCorrectionCamera = null;
	
	private UIColorSpaceCorrector _uiColorSpaceCorrector = null;
	
	#endregion
	
	#region Public Properties
	
	public Camera ImageCorrectionCamera
	{
		get
		{
			return _imageCorrectionCamera;
		}
	}
	
	public UIColorSpaceCorrector UIColorSpaceCorrector
	{
		get
		{
			return _uiColorSpaceCorrector;
		}
	}
	
	#endregion
	
	#region Overridden Methods
	
	protected override string GetInstantiatedObjectName()
	{
		return "ImageCorrectionManager";
	}

	/// <summary>
	/// Each setup leaves its property null when its platform or colour-space condition fails or its
	/// prefab is absent.
	/// </summary>
	protected override void Init()
	{
		InitImageCorrectionCameraIfNeeded();
		InitGammaCorrectionCameraForUIIfNeeded();
	}
	
	#endregion
	
	#region Private Methods
	
	private void InitImageCorrectionCameraIfNeeded()
	{
		if (BuildPlatformUtil.IsDesktopPlatform() || BuildPlatformUtil.IsConsolePlatform())
		{
			var imageCorrectionPrefab = Resources.Load<GameObject>( IMAGE_CORRECTION_PREFAB_NAME );
			if (imageCorrectionPrefab != null)
			{
				// The instance is kept only when the prefab root has a Camera; otherwise it is
				// destroyed and ImageCorrectionCamera stays null.
				var imageCorrectionGO = (GameObject)Object.Instantiate(imageCorrectionPrefab);
				_imageCorrectionCamera = imageCorrectionGO.GetComponent<Camera>();
				if (_imageCorrectionCamera != null)
				{
					// Parenting under the manager ties the camera's lifetime and transform to the
					// singleton object.
					imageCorrectionGO.transform.parent = transform;
				}
				else
				{
					Destroy(imageCorrectionGO);
				}
			}
		}
	}
	
	private void InitGammaCorrectionCameraForUIIfNeeded()
	{
		if (QualitySettings.activeColorSpace == ColorSpace.Linear)
		{
			var uiColorSpaceCorrectorPrefab = Resources.Load<GameObject>( UI_COLOR_SPACE_CORRECTION_PREFAB_NAME );
			if (uiColorSpaceCorrectorPrefab != null)
			{
				var uiColorSpaceCorrectorGO = (GameObject)Object.Instantiate(uiColorSpaceCorrectorPrefab);
				// The same rule applies here: the instance survives only if its root has a
				// UIColorSpaceCorrector.
				_uiColorSpaceCorrector = uiColorSpaceCorrectorGO.GetComponent<UIColorSpaceCorrector>();
				if (_uiColorSpaceCorrector != null)
				{
					uiColorSpaceCorrectorGO.transform.parent = transform;
				}
				else
				{
					Destroy(uiColorSpaceCorrectorGO);
				}
			}
		}
	}
	
	#endregion
}
