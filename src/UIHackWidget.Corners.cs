using UnityEngine;

public partial class UIHackWidget
{
    /// <summary>
    /// The viewport rectangle the widget's bounds cover on the main camera, clamped to the screen
    /// bounds. False when there is no camera, when part of the bounds is behind it, or when nothing
    /// of the rectangle is left on screen.
    /// </summary>
    private bool GetCorners(out Vector2 lowerLeft, out Vector2 upperRight)
    {
        lowerLeft = Vector2.zero;
        upperRight = Vector2.zero;

        if (BioCamManager.Instance == null || BioCamManager.Instance.MainCamera == null)
        {
            return false;
        }

        Camera mainCamera = BioCamManager.Instance.MainCamera;
        Vector3 min = widgetBounds.min;
        Vector3 max = widgetBounds.max;
        lowerLeft = new Vector2(float.MaxValue, float.MaxValue);
        upperRight = new Vector2(float.MinValue, float.MinValue);

        for (int i = 0; i < 8; ++i)
        {
            Vector3 corner = new Vector3((i & 1) == 0 ? min.x : max.x, (i & 2) == 0 ? min.y : max.y, (i & 4) == 0 ? min.z : max.z);
            Vector3 viewportPoint = mainCamera.WorldToViewportPoint(corner);
            if (viewportPoint.z < 0f)
            {
                return false;
            }

            lowerLeft = Vector2.Min(lowerLeft, viewportPoint);
            upperRight = Vector2.Max(upperRight, viewportPoint);
        }

        ClampCorners(ref lowerLeft, ref upperRight);
        return upperRight.x > lowerLeft.x && upperRight.y > lowerLeft.y;
    }
}
