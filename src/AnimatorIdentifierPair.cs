using UnityEngine;

/// <summary>
/// An animator parameter or state named in the inspector, with its hash worked out on first use.
/// </summary>
[System.Serializable]
public class AnimatorIdentifierPair
{
    [SerializeField]
    private string name;

    private int? hash = null;

    /// <summary>
    /// Hashed once on first read. Later changes to name are not picked up.
    /// </summary>
    public int Hash => hash ?? (hash = Animator.StringToHash(name)).Value;
}
