/*
 * Chooses whether scrolling moves the texture offset or the mesh UVs.
 */
using UnityEngine;

public enum ScrollMethod
{
    TextureOffset,
    MeshUVs
}
