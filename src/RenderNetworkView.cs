/*
 * Camera effect that, while networkModeEnabled is set, renders the scene a second time through a
 * hidden helper camera into a half-size texture, then blends that texture over the main image.
 * OnPreRender creates the helper on first use, copies the main camera's settings every frame, and
 * renders with a replacement shader using the "RenderEffect" tag. OnRenderImage passes that
 * texture to the composite material as _NetTex. When disabled, the image is copied through
 * unchanged. OnDisable destroys both the helper camera and the material; they are created again
 * when next needed.
 */
using UnityEngine;

[ExecuteInEditMode()]
public class RenderNetworkView : MonoBehaviour
{
    public Shader compositeShader;
    public Shader shader;

    private GameObject shaderCamera;
    public RenderTexture renderTexture;
    public MeshRenderer meshRenderer;

    Material[] materials;

    public bool networkModeEnabled = true;

    private Material m_CompositeMaterial;

    private Material GetCompositeMaterial()
    {
        if (m_CompositeMaterial == null)
        {
            m_CompositeMaterial = new Material(compositeShader);
            // Hidden and never saved, so OnDisable has to destroy it explicitly.
            m_CompositeMaterial.hideFlags = HideFlags.HideAndDontSave;
        }

        return m_CompositeMaterial;
    }

    void OnDisable()
    {
        DestroyImmediate(m_CompositeMaterial);
        DestroyImmediate(shaderCamera);
    }

    public void Start()
    {
        // Half the camera's pixel size, fixed at Start: 1280×720 gives 640×360.
        renderTexture = new RenderTexture((int)camera.pixelWidth / 2, (int)camera.pixelHeight / 2, 8, RenderTextureFormat.RGB565);
    }

    void OnPreRender()
    {
        if (networkModeEnabled)
        {
            if (shaderCamera == null)
            {
                shaderCamera = new GameObject("ShaderCamera", typeof(Camera));
                // Disabled so it renders only when RenderWithShader is called explicitly.
                shaderCamera.camera.enabled = false;
            }

            shaderCamera.camera.CopyFrom(camera);
            shaderCamera.camera.cullingMask = 3147521;
            shaderCamera.camera.useOcclusionCulling = true;

            shaderCamera.camera.targetTexture = renderTexture;

            shaderCamera.camera.RenderWithShader(shader, "RenderEffect");
        }
    }



    void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        if (networkModeEnabled)
        {
            var compositeMaterial = GetCompositeMaterial();

            compositeMaterial.SetTexture("_NetTex", renderTexture);

            Graphics.Blit(source, destination, compositeMaterial);
        }
        else { Graphics.Blit(source, destination); }
    }
}
