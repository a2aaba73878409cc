/*
 * Reports the opposite of the referenced satisfiable, and is satisfied when no ISatisfiable is
 * assigned.
 */
using UnityEngine;
using System;

public class InvertSatisfiable : MonoBehaviour, ISatisfiable
{
    [Interface(typeof(ISatisfiable))] [SerializeField] private UnityEngine.Object _satisfiable;

    public bool IsSatisfied()
    {
        ISatisfiable satisfiable = _satisfiable as ISatisfiable;
        return satisfiable == null || !satisfiable.IsSatisfied();
    }
}
