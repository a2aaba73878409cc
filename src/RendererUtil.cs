using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Renderer helpers.
/// </summary>
public static class RendererUtil
{
    /// <summary>
    /// Every material of the renderers once, in the order first met; missing ones are skipped.
    /// </summary>
    public static List<Material> GetUniqueMaterialsFromRenderers(Renderer[] renderers)
    {
        var materials = new List<Material>();
        for (int i = 0; i < renderers.Length; i++)
        {
            if (renderers[i] == null)
            {
                continue;
            }
            Material[] rendererMaterials = renderers[i].sharedMaterials;
            for (int j = 0; j < rendererMaterials.Length; j++)
            {
                if (rendererMaterials[j] != null && !materials.Contains(rendererMaterials[j]))
                {
                    materials.Add(rendererMaterials[j]);
                }
            }
        }
        return materials;
    }
}
