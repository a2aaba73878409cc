/*
 * Applies a render texture to a wrapped camera, matches its aspect to the texture or resets it
 * when cleared, then calls an overridable hook. After RemoveRefs the camera is dropped, so later
 * calls only record the texture.
 */
using UnityEngine;

public class InternalCameraParameterModifier : CameraParameterModifier
{
    protected Camera cam;

    public InternalCameraParameterModifier(Camera cam)
    {
        this.cam = cam;
    }

    public override void SetRenderTexture(RenderTexture renderTexture)
    {
        base.SetRenderTexture(renderTexture);

        if (cam != null)
        {
            cam.targetTexture = renderTexture;

            if (renderTexture != null)
            {
                // E.g. a 1920x1080 texture gives an aspect of about 1.778.
                cam.aspect = (float)renderTexture.width / (float)renderTexture.height;
            }
            else
            {
                cam.ResetAspect();
            }

            OnFinishedSettingRenderTexture();
        }
    }

    public override void RemoveRefs()
    {
        base.RemoveRefs();

        cam = null;
    }

    protected virtual void OnFinishedSettingRenderTexture() {}
}
