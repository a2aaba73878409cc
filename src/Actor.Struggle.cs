using UnityEngine;

public partial class Actor : MonoBehaviour
{
    /// <summary>
    /// The paired struggle animations this actor can win and lose with; GrappleInfo picks from the
    /// winner's and the loser's sets.
    /// </summary>
    [SerializeField] private StruggleAnimationCollectionSO struggleAnimations = null;

    public StruggleAnimationCollectionSO StruggleAnimations
    {
        get { return struggleAnimations; }
    }
}
