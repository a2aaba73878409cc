/*
 * Base component for anything that hands out a new MaterialImpulse on demand.
 */
using UnityEngine;

public abstract class MaterialImpulseFactory
    : MonoBehaviour
{
    public abstract MaterialImpulse Create();
}
