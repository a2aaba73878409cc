using System.Collections.Generic;
using UnityEngine;

public class AnimatorIdentifierSetSO : ScriptableObject
{
    [SerializeField]
    private string[] data;

    private HashSet<int> hashSet;

    /// <summary>
    /// Built on first lookup. Later changes to data are not seen while hashSet is cached.
    /// </summary>
    private HashSet<int> HashSet => hashSet ?? (hashSet = GenerateHashSet());

    private int Count => data != null ? data.Length : 0;

    private HashSet<int> GenerateHashSet()
    {
        var set = new HashSet<int>();
        // Account for the nulls in the event we are configuring this in game
        for (int i = 0; i < Count; i++) set.Add(Animator.StringToHash(data[i]));
        return set;
    }

    /// <summary>
    /// identifier must be an Animator.StringToHash value.
    /// </summary>
    public bool Contains(int identifier) => HashSet.Contains(identifier);
}
