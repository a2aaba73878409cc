using UnityEngine;

/// <summary>
/// What the actor's outfit changes about it: a mask or helmet hides its breath.
/// </summary>
public class Outfitter : MonoBehaviour
{
    [SerializeField] private bool blocksBreath = false;

    public bool BlocksBreath
    {
        get { return blocksBreath; }
    }
}
