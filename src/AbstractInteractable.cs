/*
 * Defines what an actor-usable object must provide: a planning check, an availability check, and a
 * begin, update, complete and end cycle of use.
 */
using UnityEngine;

public abstract class AbstractInteractable : MonoBehaviour
{
	public abstract UIStatus.Action IconType { get; }

	protected abstract bool AllowPlanWhileUnavailable { get; }

	/// <summary>
	/// Planning passes at once when the subclass allows it. Otherwise the object must be
	/// interactable, and any UsageRestrictions on it must accept the actor; a missing restrictions
	/// component counts as accepted.
	/// </summary>
	public bool CanPlanInteract(Actor actor)
	{
		bool retVal;
		if (AllowPlanWhileUnavailable)
		{
			retVal = true;
		}
		else if (CanInteract())
		{
			UsageRestrictions restrictions = GetComponent<UsageRestrictions>();
			if (restrictions != null)
			{
				retVal = UsageRestrictions.IsSatisfied(restrictions.DoesActorSatisfy(actor, true));
			}
			else
			{
				retVal = true;
			}
		}
		else
		{
			retVal = false;
		}

		return retVal;
	}

	public abstract bool CanInteract();

	public abstract void BeginUse(Actor contextOwner);

	/// <summary>
	/// Returns true while use in progress.
	/// </summary>
	public abstract bool UpdateUse(Actor contextOwner);

	public abstract void CompleteUse(Actor contextOwner);

	public abstract void EndUse(Actor contextOwner);
}
