using System;
using System.Collections.Generic;
using UnityEngine;


public abstract class ItemBasedInteractable : AbstractInteractable
{
	#region Vars

    /// <summary>
    /// Triggers the player is currently inside. Created on first entry, so null means none yet.
    /// </summary>
    List<ItemBasedInteractableTrigger> triggersHopeInside;

	#endregion
	
    

	
    public override UIStatus.Action IconType { get { return UIStatus.Action.INTERACTING_GENERIC; } }

    //We show this object in SAPE plans
    protected override bool AllowPlanWhileUnavailable { get { return true; } }

    public override bool CanInteract()
    {
        return true;
    }

    protected abstract bool ItemWasSelected();

    protected abstract void OnInteractSuccess(Actor contextOwner);

    protected abstract void OnInteractFailure(Actor contextOwner);

    public abstract void PlayWalkToDialog(Actor contextOwner);
	
	/// <summary>
	/// The animation starts only when an item was selected. Otherwise UpdateUse finishes at once
	/// and CompleteUse reports failure.
	/// </summary>
	public override void BeginUse(Actor context)
	{
		if (ItemWasSelected())
        {
            context.GetAnimator().SetBool(AnimHashes.interactGeneric, true);
        }
	}

	public override bool UpdateUse(Actor context)
	{
        bool hasFinished;

        if (ItemWasSelected())
        {
            hasFinished = context.IsEndingAnimationTag(AnimHashes.interactGeneric);

            //If NPC gets into a non agro state AFTER the animator has been set to true, the animation will get aborted, and NPC will stare into space.
            //This check ensures that the state is remembered by the animator so that the animation can play itself out.
            if (!hasFinished && !context.GetAnimator().GetBool(AnimHashes.interactGeneric))
            {
                context.GetAnimator().SetBool(AnimHashes.interactGeneric, true);
            }
        }
        else
        {
            hasFinished = true;
        }

        return hasFinished;
	}

	/// <summary>
	/// Success or failure is decided by ItemWasSelected at completion, not by what it returned in
	/// BeginUse.
	/// </summary>
	public override void CompleteUse(Actor context) 
	{
        if (ItemWasSelected())
        {
            OnInteractSuccess(context);
        }
        else
        {
            OnInteractFailure(context);
        }
	}

	public override void EndUse(Actor context)
	{
        // Cleared on every end of use, whether it succeeded, failed or was cut short.
        context.GetAnimator().SetBool(AnimHashes.interactGeneric, false);
	}
	
    public void HopeEnteredTrigger(ItemBasedInteractableTrigger trigger)
    {
        if (triggersHopeInside == null)
        {
            triggersHopeInside = new List<ItemBasedInteractableTrigger>();
        }

        // Repeated enters from one trigger are ignored, so a single exit removes it.
        if (!triggersHopeInside.Contains(trigger))
        {
            triggersHopeInside.Add(trigger);
        }
    }

    public void HopeExitedTrigger(ItemBasedInteractableTrigger trigger)
    {
        // An exit before any enter does nothing.
        if (triggersHopeInside != null)
        {
            triggersHopeInside.Remove(trigger);

            // Runs whenever the list is empty after an exit, even if the exiting trigger was never
            // listed.
            if (triggersHopeInside.Count < 1)
            {
                OnExitTriggerVolumes();
            }
        }
    }

    protected virtual void OnExitTriggerVolumes() 
    { 
        //Implement if required.
    }

    protected bool IsHopeInsideTriggers()
    {
        return triggersHopeInside != null ? triggersHopeInside.Count > 0 : false;
    }
}
