/*
 * Keeps a UI widget positioned over a world-space target each LateUpdate, after targets have moved
 * in Update. It projects the target through the BioCamManager main camera into viewport space and
 * converts that to screen-centred UI coordinates. Optionally it scales the widget so it covers a
 * given world radius at the target's depth. It enables the widget only while the projected
 * rectangle is visible.
 */
using UnityEngine;

public class UIAnchorToWorldObject : MonoBehaviour
{
    private Transform cachedTransform;
    private Transform targetTransform;
    private UIWidget widget;

    private bool isScalingWithDistance;
    private int spritePixelSize;
    private float targetWorldRadius;
    private int minSize;

    private Vector3 targetViewportPosition;
    private Vector2 targetViewportSize;

    public Transform TargetTransform
    {
        get { return targetTransform; }
        set { targetTransform = value; }
    }

    public UIWidget Widget
    {
        get { return widget; }
        set
        {
            widget = value;
            if (widget != null)
            {
                // The size is at least 1, so the scale division in UpdateScale never divides by
                // zero.
                spritePixelSize = Mathf.Max(widget.width, widget.height, 1);
                CacheViewportSize();
            }
        }
    }

    /// <summary>
    /// A minSize of zero or less becomes 1. A negative radius is made positive, and a zero radius
    /// becomes 1.
    /// </summary>
    public void ScaleWithDistance(int minSize, float targetWorldRadius)
    {
        isScalingWithDistance = true;
        if (minSize > 0)
        {
            this.minSize = minSize;
        }
        else
        {
            this.minSize = 1;
        }

        targetWorldRadius = Mathf.Abs(targetWorldRadius);
        if (targetWorldRadius > 0)
        {
            this.targetWorldRadius = targetWorldRadius;
        }
        else
        {
            this.targetWorldRadius = 1;
        }
    }

    public void DoNotScaleWithDistance()
    {
        isScalingWithDistance = false;
    }

    void Awake()
    {
        cachedTransform = transform;
        isScalingWithDistance = false;
        spritePixelSize = 1;
        targetWorldRadius = 1;
        minSize = 1;
        targetViewportPosition = Vector3.zero;
        targetViewportSize = Vector3.zero;
    }

    public void ResyncToTargetTransform()
    {
        if (targetTransform != null && widget != null)
        {
            UpdatePosition();
            if (isScalingWithDistance)
            {
                UpdateScale();
            }
            ChangeWidgetActiveStatusBasedOnVisibility();
        }
    }

    /// <summary>
    /// Viewport coordinates run 0 to 1 and UI local coordinates are centred. On a 1920x1080 screen,
    /// viewport (0.75, 0.5) maps to (480, 0).
    /// </summary>
    private void UpdatePosition()
    {
        if (BioCamManager.Instance != null && BioCamManager.Instance.MainCamera != null)
        {
            targetViewportPosition = BioCamManager.Instance.MainCamera.WorldToViewportPoint(targetTransform.position);

            int screenWidth, screenHeight;
            UINetworkBar.GetActiveScreenSize(out screenWidth, out screenHeight);
            var newLocalPosition = new Vector3();
            newLocalPosition.y = targetViewportPosition.y * screenHeight - screenHeight / 2;
            newLocalPosition.x = targetViewportPosition.x * screenWidth - screenWidth / 2;
            newLocalPosition.z = 0;

            cachedTransform.localPosition = newLocalPosition;
        }
    }

    /// <summary>
    /// A point targetWorldRadius along the camera's up vector is projected, and the viewport height
    /// difference, in pixels, is the on-screen radius. With delta_y 0.05 at height 1080 this gives
    /// 54, doubled to a 108-pixel diameter; for a 64-pixel sprite the scale is 1.6875.
    /// </summary>
    private void UpdateScale()
    {
        if (BioCamManager.Instance != null && BioCamManager.Instance.MainCamera != null)
        {
            var bioCamera = BioCamManager.Instance.MainCamera;
            Vector3 targetViewportPosition = bioCamera.WorldToViewportPoint(targetTransform.position);
            Vector3 outwardEdgePosition = targetTransform.position + bioCamera.transform.up * targetWorldRadius;
            Vector3 edgeViewportPosition = bioCamera.WorldToViewportPoint(outwardEdgePosition);

            float delta_y = edgeViewportPosition.y - targetViewportPosition.y;
            int screenWidth, screenHeight;
            UINetworkBar.GetActiveScreenSize(out screenWidth, out screenHeight);
            int newPixelSize = (int)(Mathf.Ceil(delta_y * screenHeight)) * 2;
            if (newPixelSize < minSize)
            {
                newPixelSize = minSize;
            }
            float newScale = ((float)newPixelSize) / spritePixelSize;

            cachedTransform.localScale = new Vector3(newScale, newScale, newScale);
            CacheViewportSize();
        }
    }

    /// <summary>
    /// Visibility uses the viewport position from UpdatePosition and the size cached last by the
    /// Widget setter or UpdateScale, so it goes stale if the camera is missing.
    /// </summary>
    private void ChangeWidgetActiveStatusBasedOnVisibility()
    {
        bool shouldBeActive = IsSpriteVisible();
        if (shouldBeActive != widget.enabled)
        {
            widget.enabled = shouldBeActive;
        }
    }

    private bool IsSpriteVisible()
    {
        return CameraUtils.Viewport.IsVisible(targetViewportPosition, targetViewportSize);
    }

    private void CacheViewportSize()
    {
        //localScale is local, but float multiplication is communitive, so this holds up.
        var dimensionsInPixels = new Vector2(cachedTransform.localScale.x * spritePixelSize, cachedTransform.localScale.y * spritePixelSize);
        int screenWidth, screenHeight;
        UINetworkBar.GetActiveScreenSize(out screenWidth, out screenHeight);
        targetViewportSize = new Vector2(dimensionsInPixels.x / screenWidth, dimensionsInPixels.y / screenHeight);
    }

    void LateUpdate()
    {
        ResyncToTargetTransform();
    }
}
