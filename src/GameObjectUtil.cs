using UnityEngine;

/// <summary>
/// Counts over a game object's hierarchy.
/// </summary>
public static class GameObjectUtil
{
    /// <summary>
    /// All game objects below this one, at any depth.
    /// </summary>
    public static int GetDescendentGameObjectCount(GameObject gameObject)
    {
        int count = 0;
        Transform transform = gameObject.transform;
        for (int i = 0; i < transform.childCount; ++i)
        {
            count += 1 + GetDescendentGameObjectCount(transform.GetChild(i).gameObject);
        }
        return count;
    }

    /// <summary>
    /// The components on this game object itself, its Transform included.
    /// </summary>
    public static int GetComponentCount(GameObject gameObject)
    {
        return gameObject.GetComponents<Component>().Length;
    }
}
