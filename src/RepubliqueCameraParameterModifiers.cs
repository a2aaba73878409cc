/*
 * Builds the list of modifiers for whichever cameras the caller selects.
 */
using UnityEngine;

public static class RepubliqueCameraParameterModifiers
{
    public static System.Collections.Generic.List<CameraParameterModifier> GetParameterModifiersForCameras(bool includeMainCam, bool includeScreenFadeCam, bool includeUICam, bool includeVectorCam)
    {
        // Capacity 4 is the most the four flags can add.
        System.Collections.Generic.List<CameraParameterModifier> internalCams = new System.Collections.Generic.List<CameraParameterModifier>(4);

        // Main and fade modifiers are skipped when their singleton or camera is missing. The UI
        // and vector modifiers below are always added when requested, because they pick up their
        // cameras later through events.
        if (includeMainCam && BioCamManager.Instance != null && BioCamManager.Instance.MainCamera != null) {
            internalCams.Add(new InternalCameraParameterModifier(BioCamManager.Instance.MainCamera));
        }

        if (includeScreenFadeCam && GlobalSingletonWrapper<ScreenColorFade>.Instance != null && GlobalSingletonWrapper<ScreenColorFade>.Instance.FadeCamera != null) {
            internalCams.Add(new InternalCameraParameterModifier(GlobalSingletonWrapper<ScreenColorFade>.Instance.FadeCamera));
        }

        if (includeUICam) {
            internalCams.Add(new UIRecordingCameraParameterModifier());
        }

		if (includeVectorCam) {
			internalCams.Add(new VectorCameraParameterModifier());
		}

        return internalCams;
    }
}
