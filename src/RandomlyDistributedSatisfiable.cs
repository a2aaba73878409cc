using UnityEngine;

/// <summary>
/// An ISatisfiable whose state is determined by a RandomItemDistribution.
/// </summary>
public class RandomlyDistributedSatisfiable : MonoBehaviour, ISatisfiable
{
    [SerializeField] RandomItemDistribution distribution;
    [SerializeField] GUID identifier;

    /// <summary>
    /// Acquires whether the identifier is a member of the distribution's selected set
    /// </summary>
    /// <returns>True if the identifier is selected, otherwise false</returns>
    public bool IsSatisfied()
    {
        // The first query may make and save the distribution's random selection; after that the
        // answer for this identifier stays the same.
        return distribution.GetIsSelected(identifier.GuidAsIntArray);
    }
}
