using UnityEngine;

/// <summary>
/// Helpers for where things fall on a camera's view.
/// </summary>
public static class CameraUtils
{
    /// <summary>
    /// Viewport space runs from 0 to 1 across the screen; the safe area is the part of the screen
    /// the display shows for sure, as a ratio of each side kept in from each edge.
    /// </summary>
    public static class Viewport
    {
        private static float safeAreaRatio = 1f;

        public static float SafeAreaRatio
        {
            get { return safeAreaRatio; }
        }

        /// <summary>
        /// A desktop display shows the whole screen.
        /// </summary>
        public static void InitializeSafeArea()
        {
            safeAreaRatio = 1f;
        }

        public static Vector2 ScreenMin
        {
            get
            {
                float inset = 1f - safeAreaRatio;
                return new Vector2(inset, inset);
            }
        }

        public static Vector2 ScreenMax
        {
            get
            {
                float inset = 1f - safeAreaRatio;
                return new Vector2(1f - inset, 1f - inset);
            }
        }

        /// <summary>
        /// Whether any of a rectangle of this size around a viewport point in front of the camera
        /// is on the screen.
        /// </summary>
        public static bool IsVisible(Vector3 viewportPosition, Vector2 viewportSize)
        {
            Vector2 half = viewportSize * 0.5f;
            return viewportPosition.z >= 0f
                && viewportPosition.x + half.x >= 0f && viewportPosition.x - half.x <= 1f
                && viewportPosition.y + half.y >= 0f && viewportPosition.y - half.y <= 1f;
        }

        /// <summary>
        /// Whether all of a rectangle of this size around a viewport point in front of the camera
        /// is inside the safe area.
        /// </summary>
        public static bool IsWithinScreenBounds(Vector3 viewportCenter, Vector2 viewportSize)
        {
            Vector2 half = viewportSize * 0.5f;
            Vector2 min = ScreenMin;
            Vector2 max = ScreenMax;
            return viewportCenter.z >= 0f
                && viewportCenter.x - half.x >= min.x && viewportCenter.x + half.x <= max.x
                && viewportCenter.y - half.y >= min.y && viewportCenter.y + half.y <= max.y;
        }

        public static bool IsWithinViewport(Camera camera, Vector3 worldPoint, bool useSafeArea)
        {
            return IsWithinViewport(camera, worldPoint, Vector2.zero, useSafeArea);
        }

        /// <summary>
        /// Whether a point in front of the camera falls on the screen (or the safe area), widened by
        /// the border on each side.
        /// </summary>
        public static bool IsWithinViewport(Camera camera, Vector3 worldPoint, Vector2 border, bool useSafeArea)
        {
            Vector3 viewportPoint = camera.WorldToViewportPoint(worldPoint);
            Vector2 min = (useSafeArea ? ScreenMin : Vector2.zero) - border;
            Vector2 max = (useSafeArea ? ScreenMax : Vector2.one) + border;
            return viewportPoint.z > 0f
                && viewportPoint.x >= min.x && viewportPoint.x <= max.x
                && viewportPoint.y >= min.y && viewportPoint.y <= max.y;
        }

        /// <summary>
        /// The viewport rectangle that holds the bounds; false when part of them is behind the
        /// camera.
        /// </summary>
        public static bool EncapsulateWorldBounds(Camera camera, Bounds worldBounds, out Rect viewportRect)
        {
            Bounds? viewportBounds = CalculateBounds(camera, worldBounds, false, 180f);
            if (viewportBounds.HasValue)
            {
                viewportRect = Rect.MinMaxRect(viewportBounds.Value.min.x, viewportBounds.Value.min.y, viewportBounds.Value.max.x, viewportBounds.Value.max.y);
                return true;
            }
            viewportRect = new Rect();
            return false;
        }

        /// <summary>
        /// The bounds in viewport space (z the depth), clamped to the screen when asked. Null when
        /// part of them is behind the camera, or when their centre is further than angleThreshold
        /// degrees from where the camera looks.
        /// </summary>
        public static Bounds? CalculateBounds(Camera camera, Bounds worldBounds, bool clampToViewport, float angleThreshold)
        {
            Transform cameraTransform = camera.transform;
            if (Vector3.Angle(cameraTransform.forward, worldBounds.center - cameraTransform.position) > angleThreshold)
            {
                return null;
            }

            Vector3 min = worldBounds.min;
            Vector3 max = worldBounds.max;
            Bounds viewportBounds = new Bounds();
            for (int i = 0; i < 8; ++i)
            {
                Vector3 corner = new Vector3((i & 1) == 0 ? min.x : max.x, (i & 2) == 0 ? min.y : max.y, (i & 4) == 0 ? min.z : max.z);
                Vector3 viewportPoint = camera.WorldToViewportPoint(corner);
                if (viewportPoint.z < 0f)
                {
                    return null;
                }

                if (clampToViewport)
                {
                    viewportPoint.x = Mathf.Clamp01(viewportPoint.x);
                    viewportPoint.y = Mathf.Clamp01(viewportPoint.y);
                }

                if (i == 0)
                {
                    viewportBounds = new Bounds(viewportPoint, Vector3.zero);
                }
                else
                {
                    viewportBounds.Encapsulate(viewportPoint);
                }
            }
            return viewportBounds;
        }

        /// <summary>
        /// The size on screen, in viewport space, of the widget on this transform.
        /// </summary>
        public static Vector2 CalculateWidgetSize(Camera screenCamera, Transform widgetTransform)
        {
            UIWidget widget = widgetTransform.GetComponent<UIWidget>();
            if (widget == null)
            {
                return Vector2.zero;
            }

            Vector3[] corners = widget.worldCorners;
            Vector3 bottomLeft = screenCamera.WorldToViewportPoint(corners[0]);
            Vector3 topRight = screenCamera.WorldToViewportPoint(corners[2]);
            return new Vector2(Mathf.Abs(topRight.x - bottomLeft.x), Mathf.Abs(topRight.y - bottomLeft.y));
        }

        /// <summary>
        /// Brings a viewport point onto the edge of the safe area, kept in by half the size, towards
        /// where it lies; a point behind the camera is mirrored first. With onlyOffScreen, a point
        /// already on the screen stays and false is returned.
        /// </summary>
        public static bool ClampToScreen(ref Vector3 viewportPoint, Vector2 size, float dotViewRelative, bool onlyOffScreen)
        {
            if (dotViewRelative < 0f)
            {
                viewportPoint.x = 1f - viewportPoint.x;
                viewportPoint.y = 1f - viewportPoint.y;
            }

            Vector2 min = ScreenMin + size * 0.5f;
            Vector2 max = ScreenMax - size * 0.5f;
            bool onScreen = dotViewRelative >= 0f
                && viewportPoint.x >= min.x && viewportPoint.x <= max.x
                && viewportPoint.y >= min.y && viewportPoint.y <= max.y;
            if (onScreen && onlyOffScreen)
            {
                return false;
            }

            Vector2 center = new Vector2(0.5f, 0.5f);
            Vector2 offset = new Vector2(viewportPoint.x, viewportPoint.y) - center;
            Vector2 halfExtent = (max - min) * 0.5f;
            float scale = Mathf.Max(Mathf.Abs(offset.x) / Mathf.Max(halfExtent.x, Mathf.Epsilon), Mathf.Abs(offset.y) / Mathf.Max(halfExtent.y, Mathf.Epsilon));
            if (scale > 1f)
            {
                offset /= scale;
            }
            viewportPoint.x = center.x + offset.x;
            viewportPoint.y = center.y + offset.y;
            return true;
        }

        /// <summary>
        /// A rotation about the view axis that turns a sprite pointing along rotationOffset degrees
        /// to point from the screen's centre towards the viewport point.
        /// </summary>
        public static Quaternion PointAwayFromCenter(Vector3 viewportPoint, float rotationOffset)
        {
            float angle = Mathf.Atan2(viewportPoint.y - 0.5f, viewportPoint.x - 0.5f) * Mathf.Rad2Deg;
            return Quaternion.Euler(0f, 0f, angle - rotationOffset);
        }
    }
}
