/*
 * When the asset is enabled, builds a lookup from each interact animation's hash to its playback
 * data, then answers queries by an id's hash.
 */
using System.Collections.Generic;
using UnityEngine;

public class InteractAnimCollectionSO : ScriptableObject
{
    [SerializeField]
    private InteractAnimSO[] animations;

    private Dictionary<int, IAnimationPlaybackData> runtimeData;

    /// <summary>
    /// Null entries are skipped. For a duplicate hash the first entry in the array wins, and a null
    /// array gives an empty dictionary.
    /// </summary>
    private void OnEnable()
    {
        int count = animations != null ? animations.Length : 0;

        runtimeData = new Dictionary<int, IAnimationPlaybackData>(count);

        for (int i = 0; i < count; i++)
        {
            if (animations[i] != null && !runtimeData.ContainsKey(animations[i].Hash))
            {
                runtimeData.Add(animations[i].Hash, animations[i].PlaybackData);
            }
        }
    }

    /// <summary>
    /// Returns null for a null id or for a hash with no entry.
    /// </summary>
    public IAnimationPlaybackData GetAnimation(IInteractAnimId id)
    {
        if (id == null) return null;
        if (!runtimeData.TryGetValue(id.Hash, out IAnimationPlaybackData data)) return null;
        return data;
    }
}
