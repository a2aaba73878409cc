using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Hides content behind a censor effect until hacked. Progression decides whether it was already
/// uncensored.
/// </summary>
[RequireComponent(typeof(VisibleState))]
[RequireComponent(typeof(BioObject))]
[RequireComponent(typeof(ProgressionModifier))]
public class UncensorHack : BioHack
{
    [SerializeField]
    private Renderer censorRenderer;

    private CensorBase censorer = null;

    protected override void InitCustom()
    {
        this.hackType                               = hackTypes.Uncensor;
        this.hackName                               = "UNCENSOR";
        this.canExecuteOutsideOmniOrDuringCameraSwitch = true;

        if (!overrideIcons)
        {
            unlockedIcon = UIHackWidget.HackIcon.uncensor;
            lockedIcon   = UIHackWidget.HackIcon.uncensor;
        }

        // Runs at init, which may permanently shut the hack down before it is ever used.
        SetCensorshipStateBasedOnProgression();
    }

    /// <summary>
    /// Censorship is turned off and references released. Nulling the field makes a later
    /// GetCensorer build a fresh censorer.
    /// </summary>
    protected override void CleanupCustom()
    {
        if (this.censorer != null)
        {
            censorer.DisableCensorship();
            censorer.RemoveRefs();
            censorer = null;
        }
    }

    protected override void HandleEnable()
    {
        // Skipped before initialisation, because InitCustom applies the progression state itself.
        if (this.HasBeenInitialized)
        {
            this.SetCensorshipStateBasedOnProgression();
        }
    }

    /// <summary>
    /// Censorship is turned off while disabled, and HandleEnable reapplies it from progression.
    /// </summary>
    protected override void HandleDisable()
    {
        if (this.censorer != null)
        {
            this.censorer.DisableCensorship();
        }
    }

    /// <summary>
    /// Lazily grab a censorer object, so we don't have to do work until it's actually needed
    /// </summary>
    private CensorBase GetCensorer()
    {
        if (this.censorer == null)
        {
            this.censorer = this.GetCensorerForCurrentQualitySetting();
        }

        return censorer;
    }

    /// <summary>
    /// Determine whether the hack should have already been used from the progression data
    /// </summary>
    private void SetCensorshipStateBasedOnProgression()
    {
        // Every path except an event that has not yet triggered permanently shuts the hack down.
        if (this.OnHackedProgressionModifier != null)
        {
            List<string> eventIDs = this.OnHackedProgressionModifier.EventIDsSetOfSatisfied;

            // only check against the first event id
            if (eventIDs.Count > 0)
            {
                if (GlobalSingletonWrapper<ProgressionMgr>.Instance != null)
                {
                    if (GlobalSingletonWrapper<ProgressionMgr>.Instance.HasEventIDTriggered(eventIDs[0]))
                    {
                        // If the event ID is in the global progression manager
                        // we already uncensored this in the past, disable the hack
                        DisableHackAndWidget();
                    }
                    else
                    {
                        // if not, enable censorship
                        GetCensorer().EnableCensorship();
                    }
                }
                else
                {
                    // If there's no instance of it then something's wrong.
                    // Default to disabling the hack
                    DisableHackAndWidget();
                }
            }
            else
            {
                // We don't have any way to tell whether this has been done before
                // just disable it
                DisableHackAndWidget();
            }
        }
        else
        {
            // if we dont have a progression modifier,
            // just disable the entire system
            DisableHackAndWidget();
        }
    }

    /// <summary>
    /// Returns a censorer object based on the current fidelity setting
    /// </summary>
    private CensorBase GetCensorerForCurrentQualitySetting()
    {
        CensorBase newCensorer;

        VisibleState visibleState = GetComponent<VisibleState>();
        // HIGH or higher post effects get pixelation. Lower settings, or no app controller, get
        // the animated sprite.
        if (GlobalSingletonWrapper<GlobalAppController>.Instance != null)
        {   
            if (Quality.PostEffects.EValue >= Quality.EPostEffects.High)
            {
                newCensorer = new CensorPixelation(visibleState, censorRenderer);
            }
            else
            {
                newCensorer = new CensorAnimatedSprite(visibleState, censorRenderer);
            }

        }
        else
        {
            newCensorer = new CensorAnimatedSprite(visibleState, censorRenderer);
        }

        return newCensorer;
    }

    /// <summary>
    /// Uncensoring is one-shot: the hack is shut down for good and this component is disabled.
    /// </summary>
    protected override void HandleActivateHack()
    {
        DisableHackAndWidget();
    }

    protected override bool HasAbilityToUse()
    {
        Ability ability = AbilityManager.Instance.GetAbility(AbilityType.Uncensor);
        return ability.Unlocked;
    }

    private void DisableHackAndWidget()
    {
        PermaShutdownHack();
        enabled = false;
    }
}
