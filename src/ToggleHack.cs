/*
 * Implements an on/off switch hack that raises events when toggled and refreshes the object's
 * visible state. Clicks are gated by UsageRestrictions: when the player falls short, the widget
 * shows the reason through FailedHack. When a restricting item is found, a restriction popup opens
 * first, and closing it continues the normal base click. With m_startHacked, the hack starts
 * activated and the toggled reading is inverted.
 */
using UnityEngine;

[DoNotSerializePublic]
public class ToggleHack : BioHack
{
    public delegate void ToggleHackActivated(BioHack bioHack);
    public delegate void ToggleHackDeactivated(BioHack bioHack);

    public event ToggleHackActivated   OnToggleHackActivated;
    public event ToggleHackDeactivated OnToggleHackDeactivated;

    [SerializeField]
    private bool m_startHacked;

    private VisibleState visibleState;
    private UsageRestrictions usageRestrictions;

    private UIRestrictionDisplay uiRestrictionDisplay;

    private bool _restrictionsLifted;

	protected override void InitCustom()
	{
        // Zero cooldown means the switch can be flipped again right away.
        hackStartTime = 0.5f;
        visibleState = GetComponent<VisibleState>( );
        hackType = hackTypes.Toggle;
		hackName = "TOGGLE";
        hackCooldownTime = 0.0f;

        usageRestrictions = GetComponent<UsageRestrictions>();

        if (usageRestrictions != null)
        {
            // The required hacker level comes from the restrictions, when present, before any
            // forced start state is applied.
            OverrideHackLevel(usageRestrictions.HackerLevelRequired);
        }

        // Starting activated pairs with the inversion in IsToggled, so such a switch starts out
        // not toggled.
        if(m_startHacked)
            ForceHacktivated(true);

        if (!overrideIcons)
        {
            unlockedIcon = UIHackWidget.HackIcon.power;
            lockedIcon = UIHackWidget.HackIcon.power;
        }
	}

    /// <summary>
    /// Blocks further use by disabling both the widget and this component.
    /// </summary>
    public void Disable()
    {
        hackWidget.OverrideDisabled = true;
        hackWidget.enabled = false;
        this.enabled = false;
    }

    /// <summary>
    /// Raises the matching event, then refreshes the visible state so listeners act before visuals
    /// update.
    /// </summary>
    public void ToggleHackActivate( bool activated )
    {
        if( activated )
        {
            if( OnToggleHackActivated != null )
                OnToggleHackActivated( this );
        }
        else
        {
            if (OnToggleHackDeactivated != null)
                OnToggleHackDeactivated(this);
        }

        if( visibleState != null )
            visibleState.Refresh();
    }

    /// <summary>
    /// With m_startHacked the meaning of activation flips: an activated hack is reported as not
    /// toggled and the reverse.
    /// </summary>
    public bool IsToggled()
    {
        if(m_startHacked)
            return !IsActivated();
        else
            return IsActivated();
    }

    //Check if there is restriction, and when user clicks, launch the UI for that restriction if there is any
    private bool NeedsToLaunchUsedUIPopUpBasedOnRestrictions()
    {
        // Returns true, and opens the restriction popup if none is open, when restrictions exist,
        // are not lifted and name a restricting item; false in every other case.
        bool result;

        if (usageRestrictions != null && !_restrictionsLifted)
        {
            if (usageRestrictions.GetRestrictingItem(out var restrictionCollectible, out var restrictedItem) == true)
            {
                // The popup is created only once, so repeated clicks while it is open do not stack
                // displays.
                if (uiRestrictionDisplay == null)
                    uiRestrictionDisplay = UIRestrictionDisplayLauncher.InstantiatePrefab(HandleUIRestrictionDisplayClose, restrictedItem, restrictionCollectible.AcquiredIcon, UIRestrictionDisplayLauncher.RestrictionType.Restriction);

                result = true;
            }
            else
            {
                result = false;
            }
        }
        else
        {
            result = false;
        }

        return result;
    }

    /// <summary>
    /// Detaches from closeEvent, clears the reference so a later click can open a new popup, then
    /// switches icons and performs the base click.
    /// </summary>
    private void HandleUIRestrictionDisplayClose()
    {
        if (uiRestrictionDisplay != null)
        {
            uiRestrictionDisplay.closeEvent -= HandleUIRestrictionDisplayClose;
            uiRestrictionDisplay = null;
        }

        SetIconsToSecondaryState();
        OnClickedInternalBaseHack();
    }

    /// <summary>
    /// Proceeds only when the hack is usable and the restrictions are fully met; otherwise the fail
    /// sound plays and OnHackUnsuccessful shows the reason.
    /// </summary>
    protected override void OnClicked()
    {
        if (this.CanUseHack())
        {
            if ((usageRestrictions == null) || (UsageRestrictions.ESatisfaction.REGULAR == usageRestrictions.DoesPlayerSatisfy(testOnly: true)))
            {
                // A restricting item defers the base click until the popup closes.
                if (!NeedsToLaunchUsedUIPopUpBasedOnRestrictions())
                    this.OnClickedInternalBaseHack();
            }
            else
            {
                this.PlayFailSound();

                // Runs before the widget feedback in OnHackUnsuccessful.
                HandleOnHackFailHighLevelEvent();

                this.OnHackUnsuccessful();
            }
        }
        else
        {
            this.PlayFailSound();
            this.OnHackUnsuccessful();
        }
    }

    /// <summary>
    /// Turns the restriction test result into widget feedback; results not listed here, or a
    /// missing player or restrictions, give no feedback.
    /// </summary>
    protected override void OnHackUnsuccessful()
    {
        Actor player = Actor.GetPlayer();
        if( usageRestrictions != null && player != null)
        {
            object outObj;
            UsageRestrictions.ESatisfaction result = usageRestrictions.DoesPlayerSatisfy(out outObj, testOnly : true);

            //feedback to player that his hack doesn't have the high enough level required to gain access
            switch (result)
            {
                case UsageRestrictions.ESatisfaction.NOT_SATISFIED_ITEM:
                    //On what they are missing, tell them
                    BaseItem baseItem = (outObj) as BaseItem;
                    // A missing item gives no feedback, and an item without collectible data gets
                    // the generic type.
                    if (baseItem != null)
                    {
                        CollectibleItem.ConstructData constructData = ItemDatabase.Instance.GetCollectibleData(baseItem.ID);

                        if (constructData != null)
                        {
                            switch (constructData._collectibleType)
                            {
                                case CollectibleItem.ECollectibleType.PinCode:
                                    this.hackWidget.FailedHack(UIHackWidget.UsageRestrictionItemTypes.PINCODE);
                                    break;

                                case CollectibleItem.ECollectibleType.ThumbPrint:
                                    this.hackWidget.FailedHack(UIHackWidget.UsageRestrictionItemTypes.THUMBPRINT);
                                    break;

                                case CollectibleItem.ECollectibleType.VoiceCode:
                                    this.hackWidget.FailedHack(UIHackWidget.UsageRestrictionItemTypes.VOICECODE);
                                    break;

                                case CollectibleItem.ECollectibleType.Key:
                                    this.hackWidget.FailedHack(UIHackWidget.UsageRestrictionItemTypes.KEY);
                                    break;

                                default:
                                    this.hackWidget.FailedHack(UIHackWidget.UsageRestrictionItemTypes.GENERIC);
                                    break;
                            }
                        }
                        else
                        {
                            this.hackWidget.FailedHack(UIHackWidget.UsageRestrictionItemTypes.GENERIC);
                        }
                    }
                    break;

                case UsageRestrictions.ESatisfaction.NOT_SATISFIED_HACK:
                    this.hackWidget.FailedHack(UIHackWidget.UsageRestrictionItemTypes.HACK_LEVEL);
                    break;

                case UsageRestrictions.ESatisfaction.NOT_SATISFIED_HACKERLEVEL:
                    //Play special effect
                    if( null != UINetwork.Instance)
                    {
                        UINetwork.Instance.PlayHackerLevelDenyEffect();
                    }
                    this.hackWidget.FailedHack(UIHackWidget.UsageRestrictionItemTypes.HACK_LEVEL);
                    break;

                case UsageRestrictions.ESatisfaction.NOT_SATISFIED:
                    this.hackWidget.FailedHack(UIHackWidget.UsageRestrictionItemTypes.HACK_LEVEL);
                    break;
            }
        }
    }

    protected override string DetermineLabelText()
    {
        // The special label shows only in STARTUP, in hold mode, with a lock-related locked icon;
        // otherwise the base label is used.
        if (state == State.STARTUP && IsOnHoldMode() && UIHackWidget.IsLockRelatedHackIcon(lockedIcon))
        {
            return HardcodedLocalizedTextManager.getLocalizedString("ToggleHack8322728");
        }
        
        return base.DetermineLabelText();
    }

    public override bool ShowIconAsAccessible()
    {
        // The icon tracks the toggled reading, so a switch that starts hacked shows as accessible
        // only after it is toggled back.
        return IsToggled();
    }
}
