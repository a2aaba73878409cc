using UnityEngine;

/// <summary>
/// Random picks that never give the same index twice in a row.
/// </summary>
public static class RandomNoRepeat
{
    /// <summary>
    /// A random index below count other than lastIndex; with a single choice it is 0.
    /// </summary>
    public static int GenerateIndex(int lastIndex, int count)
    {
        if (count <= 1)
        {
            return 0;
        }
        if (lastIndex < 0 || lastIndex >= count)
        {
            return Random.Range(0, count);
        }
        // Picks among the other count - 1 indices and skips over the last one.
        int index = Random.Range(0, count - 1);
        return index >= lastIndex ? index + 1 : index;
    }
}
