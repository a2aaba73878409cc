/*
 * Supplies an animation id hashed from the asset's name with any extension removed, computed on
 * first access and cached.
 */
using System.IO;
using UnityEngine;

public class InteractAnimIdSO : ScriptableObject, IInteractAnimId
{
    public int Hash => hash ?? GenerateHash();

    private int? hash;

    private int GenerateHash()
    {
        hash = Animator.StringToHash(Path.GetFileNameWithoutExtension(name));
        return hash.Value;
    }
}
