/*
 * Combines a serialized list of ISatisfiable objects into one result. All needs every entry to be
 * satisfied; Any needs at least one.
 */
using UnityEngine;

public class MultipleSatisfiable : MonoBehaviour, ISatisfiable
{
    [SerializeField]
    ConditionType condition;
    [SerializeField]
    Object[] satisfiables;

    public bool IsSatisfied()
    {
        switch (condition)
        {
            case ConditionType.All:
                return IsSatisfied_AND(satisfiables);
            case ConditionType.Any:
                return IsSatisfied_OR(satisfiables);
            // Any other condition value counts as not satisfied.
            default:
                return false;
        }
    }

    static bool IsSatisfied_AND(Object[] satisfiables)
    {
        for (int i = 0; i < satisfiables.Length; ++i)
        {
            // An entry that doesn't implement ISatisfiable, including a null one, makes All fail.
            // An empty array passes.
            ISatisfiable iSatisfiable = satisfiables[i] as ISatisfiable;
            if (iSatisfiable == null || !iSatisfiable.IsSatisfied())
                return false;
        }

        return true;
    }

    static bool IsSatisfied_OR(Object[] satisfiables)
    {
        for (int i = 0; i < satisfiables.Length; ++i)
        {
            // Any skips such entries, and an empty array fails.
            ISatisfiable iSatisfiable = satisfiables[i] as ISatisfiable;
            if (iSatisfiable != null && iSatisfiable.IsSatisfied())
                return true;
        }

        return false;
    }

    public enum ConditionType
    {
        All,
        Any
    }
}
