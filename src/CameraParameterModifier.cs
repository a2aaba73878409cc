/*
 * Records the last render texture assigned; RemoveRefs clears it by calling
 * SetRenderTexture(null).
 */
using UnityEngine;

public abstract class CameraParameterModifier
{
	protected RenderTexture  lastRenderTextureSet;
    
    public virtual void SetRenderTexture(RenderTexture rt)
    {
        lastRenderTextureSet = rt;
    }

    public virtual void RemoveRefs()
	{
        SetRenderTexture(null);
    }
}
