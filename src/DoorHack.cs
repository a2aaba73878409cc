/*
 * Hack placed as a child of a Door. It either unlocks a locked door permanently or hacks an
 * unlocked door shut. InitCustom finds the parent Door, takes its hacker level requirement,
 * subscribes to its lock changes and sets up the VisibleState; without a parent Door the component
 * disables itself. Clicks go through the door's usage restrictions: a missing item opens a
 * restriction popup whose closing resumes the hack, and each failure reason maps to a widget
 * failure type. An actor using the door shortens the hack's remaining lifetime.
 */
using UnityEngine;
using System.Collections.Generic;

[DoNotSerializePublic]
public class DoorHack : BioHack
{
	// owning door
	Door	_ownerDoor		= null;

	VisibleState _visibleState = null;

	UIRestrictionDisplay _uiRestrictionDisplay = null;
	
	bool _restrictionsLifted = false;
    
    /// <summary>
    /// When true, clicks proceed even if the door's usage restrictions refuse the player, and
    /// gamepad mode does not disable the widget for permanent restrictions.
    /// </summary>
    [SerializeField]
    bool _overrideUsageRestrictionsOnClick;

	/// <summary>
	/// Last PermaRestrictedAuthority value seen by Update, so the widget is only overridden when
	/// that value changes.
	/// </summary>
	bool _hiddenByPermaRestriction = false;
    
	/// <summary>
	/// Lifetime cap that BeginSolving applies when an actor uses the door normally.
	/// </summary>
	[SerializeField]
    float _hackLifetimeOverrideOnUse = 15.0f;	
	
    /// <summary>
    /// Shorter cap that BeginSolving applies when the user is in an escort process.
    /// </summary>
    [SerializeField]
    float _hackLifetimeOverrideEscortBlockage = 5.0f;

	/// <summary>
	/// When set, InitCustom sorts the door's child renderers into the VisibleState.
	/// </summary>
	[SerializeField]
	bool _autoPopulateVisibleState = true;

	#region "init hack / life cycle"
    protected override void InitCustom()
    {
        hackStartTime = 0.5f;
    	hackType = hackTypes.DoorHack;
		canExecuteOutsideOmniOrDuringCameraSwitch = true;

        hackName = string.Empty;

		if(overrideIcons == false)
		{
			unlockedIcon = UIHackWidget.HackIcon.unlocked;
			lockedIcon = UIHackWidget.HackIcon.locked;
		}

        // Without a parent Door, or when the parent has no Door component, the hack disables
        // itself.
        if (transform.parent != null)
        {
			_ownerDoor = transform.parent.GetComponent<Door>();

			if (_ownerDoor != null)
			{
			    //possibly null
				if(_ownerDoor.UsageRestrictions != null)
                {
				    OverrideHackLevel(_ownerDoor.UsageRestrictions.HackerLevelRequired);
				}

				// Keeps the icons and the hacktivated state in step with lock changes made
				// elsewhere.
				_ownerDoor.OnLockStateChanged += new Door.EventDelegate( OnDoorLockedStateChange );
                
				// The VisibleState is looked up on this object only if none is set yet.
				if (_visibleState == null)
				{
                    _visibleState = gameObject.GetComponent<VisibleState>();
				}
				if (_visibleState != null)
				{
					_visibleState.AssignDoor(_ownerDoor);

					if (_autoPopulateVisibleState)
					{
						PopulateVisibleState();
					}
				}	
			}
			else
			{
				enabled = false;
			}
        }
        else
        {
			enabled = false;
        }
    }
	#endregion
	
	/// <summary>
	/// Renderers that are only on a visible net layer go to the net list. Every other renderer,
	/// including those on both layer sets or on neither, goes to the normal list.
	/// </summary>
	private void PopulateVisibleState()
	{
		Renderer[] allChildRenderers = _ownerDoor.transform.GetComponentsInChildren<Renderer>();
		List<Renderer> netOnlyRenderers = new List<Renderer>();
		List<Renderer> normalRenderers = new List<Renderer>();

		for (int i = 0; i < allChildRenderers.Length; i++)
		{
			Renderer rend = allChildRenderers[i];
			bool isNetLayer = RepubliqueCollision.IsGameObjectOnLayer(rend.gameObject, RepubliqueCollision.VisibleNetLayers);
			bool isGameLayer = RepubliqueCollision.IsGameObjectOnLayer(rend.gameObject, RepubliqueCollision.VisibleGameLayers);
			
			if (isNetLayer && !isGameLayer)
			{
				// The renderer is only on net layer
				netOnlyRenderers.Add(rend);
			}
			else
			{
				normalRenderers.Add(rend);
			}
		}

		_visibleState.SetNetRenderers(netOnlyRenderers.ToArray());
		_visibleState.SetRenderers(normalRenderers.ToArray());
	}
	
	/// <summary>
	/// A door that is relocked while the hack is hacktivated ends the hack early by moving to
	/// cooldown; an unlock switches the icons to their secondary state.
	/// </summary>
	private void OnDoorLockedStateChange( Door door, bool locked)
	{
			if (locked)
			{
				if(state == State.HACKTIVATED)
				{
					AttemptTransition(State.COOLDOWN);
				}
			}
			else
			{
				SetIconsToSecondaryState();
			}
	}

	protected override string DetermineLabelText()
	{
		// Label text appears only during startup in hold mode for an open door; otherwise the
		// label is empty.
		if(state == State.STARTUP && IsOnHoldMode() && !IsDoorLocked())
		{
		    return HardcodedLocalizedTextManager.getLocalizedString("DoorHack93292392");
		}

        return string.Empty;
	}
	
	protected override string GetDefaultSuccessCue()
	{
		return defaultDoorSuccessCue;
	}	
	
	/// <summary>
	/// True when all four icons are none; OnClicked ignores such doors.
	/// </summary>
	public bool InvisibleDoor()
	{
		return lockedIcon == UIHackWidget.HackIcon.none && secondStateLockedIcon == UIHackWidget.HackIcon.none && unlockedIcon == UIHackWidget.HackIcon.none && secondStateUnlockedIcon == UIHackWidget.HackIcon.none;
	}

	#region Hack Activation and Deactivation
    /// <summary>
    /// A locked door is unlocked, marked permanently unlocked and given lifetime 0. An unlocked
    /// door is hacked shut with lifetime -1 and counted in the episode stats.
    /// </summary>
    protected override void HandleActivateHack()
	{	
		if (_ownerDoor.IsLocked)
		{
			bool previousPermanentUnlock = _ownerDoor.PermanentUnlocked;

			_ownerDoor.TrySetLock (false);
			_ownerDoor.SetPermanentUnlock(true);
			
			// Only a real change to the permanent-unlock flag is reported to ModificationTracker.
			if (previousPermanentUnlock != _ownerDoor.PermanentUnlocked)
			{
				ModificationTracker.NotifyChange(this);
			}

			hackLifetime = 0.0f;
		}
		else
		{
			_ownerDoor.SetHackedShut(true);
						
			// stat tracking
			ProgressionMgr.StatTracker.CurrentEpisode.DoorsHacked += 1;

			hackLifetime = -1.0f;
		}
		
		base.HandleActivateHack();
	}
	
	protected override void HandleDeactivateHack()
	{
		// Only a door that was hacked shut is reopened, with the fail sound; nothing is done for
		// any other door.
		if (_ownerDoor.IsHackedShut)
		{
			_ownerDoor.SetHackedShut(false);
			PlayFailSound();
		}
	}
	#endregion
    
	public bool IsDoorBeingUnlockedByAI()
	{
        // In gamepad mode, CanActivate refuses activation while this is true.
        return state == State.HACKTIVATED && !HasInfiniteHackLifetime;
	}
	
	public bool IsDoorLocked()
	{
		// Counts a hacked-shut door as locked, and returns false when there is no owner door.
		return _ownerDoor != null && (_ownerDoor.IsLocked || _ownerDoor.IsHackedShut);
	}
	
	protected override bool ShouldChargeForHackCustom()
	{
		// The hack is charged only when the door is open, that is, when it is being hacked shut.
		return !IsDoorLocked();
	}
	
	protected override bool CanActivate()
	{
		bool canActivate = base.CanActivate();
		if (InGameOptions.Instance.GamepadMode)
		{
			canActivate &= !IsDoorBeingUnlockedByAI();
		}
		return canActivate;
	}
	
	protected override void HandleActorOnBeginUsingSmartObject( GameObject smartObject, Actor user )
	{
		BeginSolving( user );
	}
	
	/// <summary>
	/// Only ever shortens the hack. The new lifetime replaces hackLifetime when that lifetime is
	/// infinite or larger, and the time left is clamped to it. E.g. with hackLifetime 30, 20 left
	/// and a normal user, hackLifetime becomes 15 and the time left becomes min(15, 20) = 15; an
	/// escort user would get 5.
	/// </summary>
	public void BeginSolving( Actor user )
	{
		if (IsActivated())
		{				
			float lifetime;
			if (user != null && user.IsInEscortProcess())
			{	
				lifetime = _hackLifetimeOverrideEscortBlockage;
			}
			else 
			{
				// Really solving a door
				lifetime = _hackLifetimeOverrideOnUse;
			}

			if (HasInfiniteHackLifetime || (lifetime < hackLifetime))
			{
				hackLifetime = lifetime;
			}

			// A non-positive remaining time is reset to the full lifetime instead of being
			// clamped.
			if (timeLeftInCurrentState <= 0 )
			{
				timeLeftInCurrentState = hackLifetime;
			} 
			else 
			{
				timeLeftInCurrentState = Mathf.Min(hackLifetime, timeLeftInCurrentState);
			}

			if (hackWidget != null)
            {
                hackWidget.RefreshWidgets();
            }
		}
	}
    
	#region MOUSE DETECTION
	protected override void OnClicked()
	{
		if (InvisibleDoor()) return;
		
		// Door
		if (CanUseHack())
		{	
            // The restriction check ignores context restrictions where possible, and the
            // serialized override flag bypasses the check entirely.
            bool ignoreContextRestrictionIfPossible = true;
		    //still check usage restrictions
            if (_ownerDoor.CanBeUnlockedBy(Actor.GetPlayer(), true, true, ignoreContextRestrictionIfPossible) || _overrideUsageRestrictionsOnClick)
            {
				// When a restriction popup opens, the base click is deferred to
				// HandleUIRestrictionDisplayClose.
				if(!NeedsToLaunchUsedUIPopUpBasedOnRestrictions())
				{
					OnClickedInternalBaseHack();
				}
            }
            else
            {
                PlayFailSound();
				HandleOnHackFailHighLevelEvent();
                OnHackUnsuccessful();
            }
		}
		else
		{
			PlayFailSound();
			OnHackUnsuccessful();
		}
	}
	
	/// <summary>
	/// Applies only to a locked door that has restrictions. Returns true when a restricting item
	/// exists, and keeps at most one popup open at a time.
	/// </summary>
	private bool NeedsToLaunchUsedUIPopUpBasedOnRestrictions()
	{
		if(_ownerDoor != null && _ownerDoor.IsLocked && _ownerDoor.UsageRestrictions != null && !_restrictionsLifted)
		{
			BaseItem item;
			BaseItem collectibleItemData;
			bool result = _ownerDoor.UsageRestrictions.GetRestrictingItem(out collectibleItemData, out item);

			if(result)
			{
				if(_uiRestrictionDisplay == null)
				{
				    _uiRestrictionDisplay = UIRestrictionDisplayLauncher.InstantiatePrefab(HandleUIRestrictionDisplayClose, item, collectibleItemData.AcquiredIcon, UIRestrictionDisplayLauncher.RestrictionType.Restriction);
				}
			}

			return result;
		}

		return false;
	}
	
	/// <summary>
	/// Runs the deferred click when the popup closes, then unsubscribes and clears the reference so
	/// a later click can open a new popup.
	/// </summary>
	private void HandleUIRestrictionDisplayClose()
	{
        if (_uiRestrictionDisplay != null)
        {
            OnClickedInternalBaseHack();
            _uiRestrictionDisplay.closeEvent -= HandleUIRestrictionDisplayClose;
            _uiRestrictionDisplay = null;
        }
	}

	/// <summary>
	/// Asks the restrictions why the player fails and maps the reason to a widget failure type. A
	/// missing item uses its collectible type, a hack failure shows the fuse box, a hacker-level
	/// failure also plays the deny effect, and any other reason is generic. Nothing is shown when
	/// there are no restrictions or no player.
	/// </summary>
	protected override void OnHackUnsuccessful()
	{
		UsageRestrictions restrictions = _ownerDoor.UsageRestrictions;
		Actor player = Actor.GetPlayer();

		if (restrictions != null && player != null)
		{
			object restrictionItem;

			UsageRestrictions.ESatisfaction reason = restrictions.DoesPlayerSatisfy(out restrictionItem, true);
			
			switch (reason)
			{
			case UsageRestrictions.ESatisfaction.NOT_SATISFIED_ITEM:
				BaseItem baseItem = restrictionItem as BaseItem;

				if(baseItem != null)
				{
					hackWidget.FailedHack(GetRestrictionItemType(ItemDatabase.Instance.GetCollectibleData(baseItem.ID)));
				}
				break;

			case UsageRestrictions.ESatisfaction.NOT_SATISFIED_HACK:
				hackWidget.FailedHack(UIHackWidget.UsageRestrictionItemTypes.FUSEBOX);
				break;

			case UsageRestrictions.ESatisfaction.NOT_SATISFIED_HACKERLEVEL:
				if(UINetwork.Instance != null)
				{
					UINetwork.Instance.PlayHackerLevelDenyEffect();
				}
				hackWidget.FailedHack(UIHackWidget.UsageRestrictionItemTypes.HACK_LEVEL);
				break;

			case UsageRestrictions.ESatisfaction.NOT_SATISFIED:
			case UsageRestrictions.ESatisfaction.REGULAR:
			case UsageRestrictions.ESatisfaction.SCENARIO:
			default:
				hackWidget.FailedHack(UIHackWidget.UsageRestrictionItemTypes.GENERIC);
				break;
			}
		}
	}

	/// <summary>
	/// Unknown collectible types and missing data fall back to GENERIC.
	/// </summary>
	private UIHackWidget.UsageRestrictionItemTypes GetRestrictionItemType(CollectibleItem.ConstructData collectibleData)
	{
		if(collectibleData != null)
		{		
			switch(collectibleData._collectibleType)
			{
				case CollectibleItem.ECollectibleType.PinCode:
					return UIHackWidget.UsageRestrictionItemTypes.PINCODE;					
				case CollectibleItem.ECollectibleType.ThumbPrint:
					return UIHackWidget.UsageRestrictionItemTypes.THUMBPRINT;			
				case CollectibleItem.ECollectibleType.VoiceCode:
					return UIHackWidget.UsageRestrictionItemTypes.VOICECODE;
				case CollectibleItem.ECollectibleType.Key:
					return UIHackWidget.UsageRestrictionItemTypes.KEY;
			}
		}

		return UIHackWidget.UsageRestrictionItemTypes.GENERIC;
	}

	protected override void PlayTimerExpireSound()
	{
		AudioCuePlayer.PlayAudioCue("Prop_D_Door", "Prop_D_Door_Warning", transform.position, AudioCuePlayer.PlaySpeedMatch.AlwaysContinue);
	}

	#endregion

	/// <summary>
	/// In gamepad mode this tracks the door's permanent restriction and disables the widget while
	/// it holds, unless clicks override restrictions.
	/// </summary>
	protected override void Update()
	{
		if (InGameOptions.Instance.GamepadMode && _ownerDoor.UsageRestrictions != null)
		{
			if (_ownerDoor.UsageRestrictions.PermaRestrictedAuthority != _hiddenByPermaRestriction)
			{
				// Disable Door Hack for GamePad so player does not get confused trying to hack restricted door
				hackWidget.OverrideDisabled = _ownerDoor.UsageRestrictions.PermaRestrictedAuthority && !_overrideUsageRestrictionsOnClick;

				_hiddenByPermaRestriction = _ownerDoor.UsageRestrictions.PermaRestrictedAuthority;
			}
		}

		base.Update();
	}
    
    public override bool ShowIconAsAccessible()
    {
        return !IsDoorLocked();
    }
}
