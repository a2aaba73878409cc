//
//	@brief	This class is placed on all scene roots so that we can access references to them from our code
//

using UnityEngine;
using System.Collections.Generic;
using System;
using Object = UnityEngine.Object;

/// <summary>
/// Registers itself with SceneMaster while alive and tracks dynamic art registered to it. It
/// destroys that art when it is destroyed and includes it when lightmap indices are rewritten.
/// </summary>
public class SceneRoot : MonoBehaviour
{

    [SerializeField]
    public Object scene;

    [SerializeField]
    public string sceneString;

    [SerializeField]
    private SceneLightmap lightmap;

    /// <summary>
    /// Created on the first registration and set back to null after the art is destroyed.
    /// </summary>
    private List<DynamicArt> dynamicArts;

    [SerializeField]
    private List<Object> adjacentScenes;

    public SceneLightmap Lightmap
    {
        get => lightmap;
        set => lightmap = value;
    }

    public List<Object> AdjacentScenes => adjacentScenes;

    public bool IsName(string name)
    {
        return Equals(sceneString, name);
    }

    protected void Awake()
    {
        // Registration happens before the rename, and only if a SceneMaster exists at that moment.
        if (SceneMaster.Instance != null) { SceneMaster.Instance.AddSceneRoot(this); }
 
        // The GameObject name becomes _SCENE_ROOT_ followed by its previous name.
        name = "_SCENE_ROOT_" + name;
    }

    public void RegisterDynamicArt(DynamicArt dynamicArt)
    {
        if (dynamicArts == null)
        {
            dynamicArts = new List<DynamicArt>();
        }
        dynamicArts.Add(dynamicArt);
    }

    protected void OnDestroy()
    {
        if (SceneMaster.Instance != null) { SceneMaster.Instance.RemoveSceneRoot(this); }

        DestroyDynamicArts();
    }

    /// <summary>
    /// Destroys all registered dynamic art objects.
    /// </summary>
    void DestroyDynamicArts()
    {
        if (dynamicArts != null)
        {
            for (int i = 0; i < dynamicArts.Count; ++i)
            {
                DynamicArt dynamicArt = dynamicArts[i];

                // Skips entries that were already destroyed elsewhere.
                if (dynamicArt != null)
                    Destroy(dynamicArt.gameObject);
            }
            dynamicArts = null;
        }
    }

    /// <summary>
    /// Static helper using plain ordinal string equality, under which two nulls compare equal.
    /// Scene.IsName also relies on it.
    /// </summary>
    public static bool Equals(string nameA, string nameB)
    {
        return String.Equals(nameA, nameB);
    }

    /// <summary>
    /// Finds the lightmap of first Meshrenderer that is found with this method.
    /// </summary>
    void FindLightmaps()
    {
        // Only the first child renderer with a valid lightmap index supplies the near and far
        // textures.
        Renderer[] renderers = GetComponentsInChildren<MeshRenderer>();

        LightmapData[] lightmaps = LightmapSettings.lightmaps;

        for (int i = 0; i < renderers.Length; ++i)
        {
            int index = renderers[i].lightmapIndex;

            if (LightmapSettingsUtil.IsIndexValid(index))
            {
                lightmap.LightmapNear = lightmaps[index].lightmapNear;
                lightmap.LightmapFar = lightmaps[index].lightmapFar;
                break;
            }
        }
    }

    public void FixLightmapIndices()
    {
        // Finds this root's lightmap in the current lightmap settings and, if the index is valid,
        // points every lightmapped renderer at it.
        int index = lightmap.FindLightmapIndex();

        if (LightmapSettingsUtil.IsIndexValid(index))
            SetLightmapIndices(index);
    }

    /// <summary>
    /// Sets the index of all lightmaps in the scene.
    /// </summary>
    /// <param name="index"> The index to set to. </param>
    public void SetLightmapIndices(int index)
    {
        // Covers this hierarchy first, then each registered dynamic art that has not been
        // destroyed.
        SetLightmapIndicesOnChildren(this, index);

        if (dynamicArts != null)
        {
            for (int i = 0; i < dynamicArts.Count; ++i)
            {
                if (dynamicArts[i] != null)
                    SetLightmapIndicesOnChildren(dynamicArts[i], index);
            }
        }
    }

    static void SetLightmapIndicesOnChildren(Component obj, int index)
    {
        Renderer[] renderers = obj.GetComponentsInChildren<MeshRenderer>();

        // Set all lightmap indices
        for (int i = 0; i < renderers.Length; ++i)
        {
            // Only renderers that already have a valid index are changed, so unlightmapped
            // renderers stay unlightmapped.
            if (LightmapSettingsUtil.IsIndexValid(renderers[i].lightmapIndex))
                renderers[i].lightmapIndex = index;
        }
    }
}
