using UnityEngine;

/// <summary>
/// Finds components around a game object.
/// </summary>
public static class SearchComponent
{
    /// <summary>
    /// The nearest T on the object's parents, not on the object itself; null when none has one.
    /// </summary>
    public static T SearchParent<T>(GameObject go) where T : Component
    {
        for (Transform t = go.transform.parent; t != null; t = t.parent)
        {
            T component = t.GetComponent<T>();
            if (component != null)
            {
                return component;
            }
        }
        return null;
    }
}
