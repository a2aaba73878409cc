using UnityEngine;

/// <summary>
/// The post-processing stack of the main camera. Its effects are drawn by the renderer; it carries
/// no state the scripts read.
/// </summary>
[RequireComponent(typeof(Camera))]
public class RepubliquePostFX : MonoBehaviour
{
}
