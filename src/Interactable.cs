/*
 * Base for interactables that are used through a PointOfInterest on the same object. BeginUse
 * reserves the POI for the actor and starts its dialog and animation. UpdateUse advances the use
 * each call until it reports finished, then runs Interact if any UsageRestrictions allow it.
 * CompleteUse and EndUse release the POI and reset the actor's TimeUsingPoi, which UpdateUse's
 * timed fallback reads. Subclasses implement Interact and raise OnInteracted through
 * HandleEventInteracted.
 */
using UnityEngine;
using System;

[RequireComponent(typeof(PointOfInterest))]
[RequireComponent(typeof(AINode))]
public abstract class Interactable : AbstractInteractable, IInteractable
{
    [SerializeField] private UIStatus.Action _iconType = UIStatus.Action.INTERACTING_GENERIC;
    [SerializeField] private bool _allowPlanWhileUnavailable = true;
	
	protected PointOfInterest _pointOfInterest;

    public override UIStatus.Action IconType
    {
        get { return _iconType; }
    }

	protected override bool AllowPlanWhileUnavailable
    {
        get { return _allowPlanWhileUnavailable; }
    }
	
    private void Awake()
    {
        // The RequireComponent attribute normally guarantees a POI here; the null checks in the
        // use methods cover the case where none is found.
        _pointOfInterest = GetComponent<PointOfInterest>();
    }

    public abstract void Interact();

    //Event
    public event Action<Interactable> OnInteracted;

    protected void HandleEventInteracted()
    {
        if (OnInteracted != null) { OnInteracted(this); }
    }
	
	public override void BeginUse(Actor contextOwner)
    {
        if (_pointOfInterest != null)
        {
            contextOwner.RequestPOIUse(_pointOfInterest);
            contextOwner.PlayDialog(_pointOfInterest);
            contextOwner.PlayInteractableAnimation(_pointOfInterest.GetAnimationId());
        }
    }

    public override bool UpdateUse(Actor contextOwner)
    {
        bool hasFinished;

        if (_pointOfInterest != null)
        {
            contextOwner.UpdatePointOfInterestOnUse(_pointOfInterest);
            // When the animation has playback data, the use finishes with the end of that
            // animation.
            IAnimationPlaybackData playbackData = contextOwner.GetPlaybackData(_pointOfInterest.GetAnimationId());
            if (playbackData != null)
            {
                hasFinished = contextOwner.IsEndingAnimation(playbackData);
            }
            else
            {
                // Timed fallback with thresholds of about 0.667 and 1.333. For example, at 0.5
                // OnUse(1) displaces the POI, at 1.0 OnUse(0) maps to NONE and changes nothing, at
                // 1.5 OnUse(-1) returns it to default, and the use finishes once the time passes
                // 2.
                if (contextOwner.TimeUsingPoi < 0.33333334f * 2f)
                {
                    _pointOfInterest.OnUse(1f);
                }
                else if (contextOwner.TimeUsingPoi < (0.33333334f * 2f) * 2f)
                {
                    _pointOfInterest.OnUse(0f);
                }
                else
                {
                    _pointOfInterest.OnUse(-1f);
                }

                hasFinished = contextOwner.TimeUsingPoi > 2f;
            }

            // The timer advances after the checks, so the first call sees the value that EndUse
            // left.
            contextOwner.TimeUsingPoi += Time.deltaTime;
        }
        else
        {
            // Without a POI the use finishes on the first call, so Interact can run at once.
            hasFinished = true;
        }

        if (hasFinished)
        {
            UsageRestrictions restrictions = GetComponent<UsageRestrictions>();
            // If the actor fails the restrictions, OnUsed and Interact are skipped, but the use
            // still reports finished.
            if (restrictions == null || UsageRestrictions.IsSatisfied(restrictions.DoesActorSatisfy(contextOwner)))
            {
                if (restrictions != null)
                {
                    restrictions.OnUsed(contextOwner);
                }
                Interact();
            }
        }

        return hasFinished;
    }

	public override void CompleteUse(Actor contextOwner)
    {
        if (_pointOfInterest != null)
        {
            _pointOfInterest.CompleteUse();
        }
    }

	public override void EndUse(Actor contextOwner)
    {
        if (_pointOfInterest != null)
        {
            contextOwner.ClearPoiAnimationParameters(_pointOfInterest);
            // Resetting here makes the next use's fallback timing start from zero.
            contextOwner.TimeUsingPoi = 0;
            contextOwner.RequestPOIUse(null);
        }
    }
}
