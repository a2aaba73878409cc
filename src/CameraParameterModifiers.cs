/*
 * Keeps render-texture settings applied to cameras that can be replaced at runtime: the
 * vector-line camera and the UI recording camera. Each constructor subscribes to a static event
 * that reports a new camera, and the handler re-applies the last render texture to it. RemoveRefs
 * unsubscribes, so it must run before a modifier is discarded, or the static event keeps it alive
 * and still calling it.
 */
using UnityEngine;
using Vectrosity;

public class VectorCameraParameterModifier : CameraParameterModifier {
	public VectorCameraParameterModifier() {
		VectorLine.OnNewCameraSet += HandleNewCamera;
	}

	public override void SetRenderTexture(RenderTexture rt) {
		base.SetRenderTexture(rt);

		if (VectorLine.HasCameraBeenSet()) {
			Camera vcamera = VectorLine.SetCameraRenderTexture(rt);
			if (vcamera != null && rt != null) {
				// Clearing only depth keeps the colour already in the texture, so lines draw over
				// the other cameras' output; with a null texture the flags stay unchanged.
				vcamera.clearFlags = CameraClearFlags.Depth;
			}
		}
	}

	public override void RemoveRefs()
	{
		base.RemoveRefs();

		VectorLine.OnNewCameraSet -= HandleNewCamera;
	}

	/// <summary>
	/// Skips the call when no texture has been set yet, so a new camera is not given a null target.
	/// </summary>
	void HandleNewCamera (Camera cam) {

		//Check to see if the camera needs to be refreshed
		//also RT can sometimes be null from screens that aren't doing this properly
		if (cam != null && lastRenderTextureSet != null) {
			this.SetRenderTexture(lastRenderTextureSet);
		}
	}
}

public class GUICameraParameterModifier : InternalCameraParameterModifier
{
	public GUICameraParameterModifier(Camera cam)
		: base(cam)
	{
	}

    protected override void OnFinishedSettingRenderTexture()
    {
        //Force screen resolution changing
        if (UICamera.onScreenResize != null) {
            // Invoking the resize delegate directly makes its listeners respond to the new render
            // target.
            UICamera.onScreenResize();
		}
    }
}

public class UIRecordingCameraParameterModifier : GUICameraParameterModifier
{
    public UIRecordingCameraParameterModifier()
        : base(null) {
        if (UIRecording.Instance != null) {
            cam = UIRecording.Instance.Camera;
        }

        UIRecording.OnNewInstanceSet += OnNewUIRecording;
    }

	public override void RemoveRefs() {
		base.RemoveRefs();

        UIRecording.OnNewInstanceSet -= OnNewUIRecording;
	}

    void OnNewUIRecording(UIRecording uiRecording) {
        if (uiRecording != null) {
            cam = uiRecording.Camera;

            if (cam != null) {
                SetRenderTexture(lastRenderTextureSet);
            }
        } else {
            // Drops the old camera so a destroyed recording's camera is not touched.
            cam = null;
        }
    }
}
