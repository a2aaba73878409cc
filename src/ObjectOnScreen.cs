/*
 * Raises OnViewed when the object enters a central region of the main camera's view with no
 * sight-blocking geometry in between. Awake disables the component, so Update runs only after
 * another script enables it. OnEnable clears isViewed, so the event can fire again after a
 * re-enable. The event fires once per change from unseen to seen.
 */
using UnityEngine;

/// <summary>
/// Trigger when this object is 'centered' on screen
/// </summary>
public class ObjectOnScreen : MonoBehaviour 
{
    #region Variables

    /// <summary>
    /// Viewport margins cut from each edge: with 0.2 and 0.3, x must fall strictly in (0.2, 0.8)
    /// and y in (0.3, 0.7).
    /// </summary>
    [SerializeField] private float xThreshold = 0.2f;
    [SerializeField] private float yThreshold = 0.3f;

    // (0f, 1f) = Screen
    private bool isViewed = false;                              // Current state. Shared for every potential callbacks 

    public delegate void OnViewedCallback();
    public OnViewedCallback OnViewed;

    #endregion

    #region Unity Methods

    private void Awake()
    {
        enabled = false;
    }

    private void OnEnable()
    {
        isViewed = false;
    }

    private void Update()
    {
        if (BioCamManager.Instance != null && BioCamManager.Instance.MainCamera != null)
        {
            Vector3 position = BioCamManager.Instance.MainCamera.WorldToViewportPoint(transform.position);
            
            // In front of the camera
            if (position.z > 0.0f)
            {
                // Check screen coordinate
                if (position.x < 1.0f - xThreshold && position.x > xThreshold && position.y < 1.0f - yThreshold && position.y > yThreshold)
                {
                    // Check something blocking, inc. walls
                    RaycastHit hitInfo;
                    // A Linecast hit on BlockPlayerSightLayers between the camera and the pivot
                    // means the view is blocked.
                    bool nowViewed = !Physics.Linecast(BioCamManager.Instance.MainCamera.transform.position, transform.position, out hitInfo, RepubliqueCollision.BlockPlayerSightLayers);
                    // Fires only on the change from unseen to seen; staying in view does not fire
                    // again.
                    if (nowViewed && !isViewed && OnViewed != null)
                    {
                        OnViewed();
                    }

                    isViewed = nowViewed;
                }
                else
                {
                    isViewed = false;
                }
            }
            else
            {
                isViewed = false;
            }
        }
    }

    #endregion
}
