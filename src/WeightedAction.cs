/*
 * Pairs an owner and a target object with a stored weight and two caller-assigned delegates, one
 * that computes a weight and one that executes the action. The class itself never invokes either
 * delegate.
 */
using UnityEngine;

public class WeightedAction
{
    public delegate bool ExecuteResolution(GameObject context, GameObject resolutionTarget);
    public delegate float Weight(GameObject context, GameObject resolutionTarget);

    private GameObject context;
    private GameObject resolutionTarget;
    private float weight;
    public ExecuteResolution ExecuteResolutionFunction;
    public Weight WeightFunction;

    public void Initialize(GameObject owner, GameObject target)
    {
        context = owner;
        resolutionTarget = target;
        // Re-initializing clears any earlier weight, so set it afterwards.
        weight = 0f;
    }


    public float GetWeight()
    {
        return this.weight;
    }
    public void SetWeight(float actionWeight)
    {
        this.weight = actionWeight;
    }

    public GameObject GetContext()
    {
        return this.context;
    }

    public GameObject GetTarget()
    {
        return this.resolutionTarget;
    }
}
