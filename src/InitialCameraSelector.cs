/*
 * Returns the camera set on any active selector in the scene, or null if none exists.
 */
using UnityEngine;

public class InitialCameraSelector : MonoBehaviour
{
    [SerializeField] private BioCam _initialCamera;

    public static BioCam GetInitialCamera()
    {
        var selector = FindObjectOfType<InitialCameraSelector>();
        return selector != null ? selector._initialCamera : null;
    }
}
