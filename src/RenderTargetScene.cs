using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A screen in the world that shows the game: while it renders, the game's cameras draw into a
/// texture that its renderer displays, and not to the screen.
/// </summary>
public class RenderTargetScene : MonoBehaviour
{
    [SerializeField]
    private Renderer targetRenderer;
    [SerializeField]
    private int textureWidth = 1024;
    [SerializeField]
    private int textureHeight = 576;

    private List<CameraParameterModifier> modifiers;
    private RenderTexture renderTexture;

    public void RenderGameToTexture(List<CameraParameterModifier> cameraModifiers)
    {
        RenderGameToScreen();

        renderTexture = new RenderTexture(textureWidth, textureHeight, 16, RenderTextureFormat.ARGB32);
        modifiers = cameraModifiers;
        for (int i = 0; i < modifiers.Count; ++i)
        {
            modifiers[i].SetRenderTexture(renderTexture);
        }
        if (targetRenderer != null)
        {
            targetRenderer.material.mainTexture = renderTexture;
        }
    }

    /// <summary>
    /// The cameras draw to the screen again and the texture is dropped.
    /// </summary>
    public void RenderGameToScreen()
    {
        if (modifiers != null)
        {
            for (int i = 0; i < modifiers.Count; ++i)
            {
                modifiers[i].RemoveRefs();
            }
            modifiers = null;
        }
        if (targetRenderer != null && renderTexture != null)
        {
            targetRenderer.material.mainTexture = null;
        }
        renderTexture = null;
    }
}
