/*
 * Camera image effect that blits each rendered frame through _postEffectMat when one is assigned,
 * and otherwise copies it through unchanged.
 */
using UnityEngine;

public class GeneralPostEffect
    : MonoBehaviour
{
    [SerializeField]
    private Material _postEffectMat = null;

    private void OnRenderImage(
        RenderTexture src,
        RenderTexture dst)
    {
        if (_postEffectMat != null)
        {
            Graphics.Blit(src, dst, _postEffectMat);
        }
        else
        {
            Graphics.Blit(src, dst);
        }
    }
}
