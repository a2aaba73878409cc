using UnityEngine;

[RequireComponent(typeof(Camera))]
[ExecuteInEditMode()]
public class CameraPositioner : MonoBehaviour
{
    // This script is available to be attached to any camera to automatically
    // position and scale the camera to the size of the object.

    [SerializeField]
    private bool repositionOnAwake = true;

    [SerializeField]
    private BoxCollider focusOnBounds;

    private Camera cam;
    private float aspectRatio;

    void Awake()
    {
        cam = GetComponent<Camera>();
        // The aspect is taken once, from the screen, and later screen changes are not picked up.
        aspectRatio = (float)Screen.width / (float)Screen.height;

        if (repositionOnAwake)
        { 
            RefocusOnBounds();
        }
    }

    public void RefocusOnBounds()
    {
        if (focusOnBounds != null)
        {
            // Get the maximum distance of the box's movement
            Vector3 boundMax     = focusOnBounds.bounds.max;
            Vector3 boundCenter  = focusOnBounds.bounds.center;
            // Distance at which the box's half-height fills half the vertical view. For example, a
            // 60° FOV with half-height 1 gives 1 / tan 30° ≈ 1.73.
            float   boundYOffset = (boundMax.y - boundCenter.y) / Mathf.Tan(cam.fieldOfView / 2 * Mathf.Deg2Rad);

            // Once we get the width extents then relative Z 
            // offset can be determined by the aspect ratio and horizontal FOV
            float verticalFovRadian = Mathf.Atan(aspectRatio * Mathf.Tan(cam.fieldOfView / 2 * Mathf.Deg2Rad));
            // The half-angle used here is half of the horizontal view, derived from the aspect.
            // The larger of the two distances keeps both width and height in frame.
            float boundXOffset      = (boundMax.x - boundCenter.x) / Mathf.Tan(verticalFovRadian);
            float maximalOffset     = Mathf.Max(boundYOffset, boundXOffset);

            // The camera sits that far in front of the box's near face along world -Z, level with
            // its centre.
            cam.transform.position = new Vector3(boundCenter.x, boundCenter.y, focusOnBounds.bounds.min.z - maximalOffset);
            cam.transform.rotation = focusOnBounds.transform.rotation;
        }
        else
        {
            Debug.LogError("[CameraPositioner] Cannot refocus camera on bounds since none are set.");
        }
    }
}
