using UnityEngine;

/// <summary>
/// A hack widget shown in gamepad mode with the button it was given: its index in its category's
/// buttons (-1 for none), its place in the category's left-to-right order, and its distance from
/// the screen's centre this frame.
/// </summary>
public class WidgetButtonAssignment
{
    public UIHackWidget widget;
    public int buttonIndex;
    public int orderedIndex;
    public float sqrDistance;

    /// <summary>
    /// Orders widgets from left to right as seen from the active camera.
    /// </summary>
    public static int Compare(WidgetButtonAssignment a, WidgetButtonAssignment b, Transform active)
    {
        return GetSidePosition(a, active).CompareTo(GetSidePosition(b, active));
    }

    private static float GetSidePosition(WidgetButtonAssignment assignment, Transform active)
    {
        Transform target = assignment.widget.Target != null ? assignment.widget.Target : assignment.widget.transform;
        return Vector3.Dot(target.position - active.position, active.right);
    }
}
