/*
 * Decides whether an actor or the player may use an object by combining a perma-restriction flag,
 * required toggle hacks, required inventory items, an optional ISatisfiable component and a
 * required hacker level. DoesSatisfy runs the shared checks in a fixed order and reports the first
 * failure as an ESatisfaction code; DoesActorSatisfy and DoesPlayerSatisfy add the hacker-level
 * check and, for actors, an escort override. A successful non-test check can latch the object into
 * a perma-satisfied state, which shuts down the required hacks and short-circuits every later
 * check. Toggle-hack events are tracked so that satisfied and not-satisfied events fire only when
 * that state changes.
 */
using UnityEngine;
using System.Collections.Generic;

[DoNotSerializePublic]
public class UsageRestrictions : MonoBehaviour
{
    [SerializeField]
    private bool _confinementEscortOverride = false;
    [SerializeThis]
    [SerializeField]
    private bool _permaRestricted = false;
    [SerializeField]
    private bool _npcObeyPermaRestricted = false;
    /// <summary>
    /// Effective perma-restriction read by the satisfaction checks; it is copied from
    /// _permaRestricted in Awake and OnDeserialized, and ForcePermaRestricted sets it together with
    /// that field.
    /// </summary>
    private bool _permaRestrictedAuthority = false;
    [Tooltip("Allows for retroactive authorship changes to PermaRestricted. Setting this will ignore any previously saved PermaRestricted state.")]
    [SerializeField]
    private bool _ignoreSavedPermaRestrictedSetting = false;
    [SerializeField]
    private bool _staysUnrestrictedWhenSatisfied = false;
    /// <summary>
    /// Once true, IsRestrictive returns false and both satisfaction entry points return REGULAR
    /// without checking anything; only OnPermaSatisfied sets it.
    /// </summary>
    [SerializeThis]
    private bool _permaSatisfied = false;

    [SerializeField]
    private List<string> _itemsRequired;
    [SerializeField]
    private List<RequiredToggleHack> _toggleHacksRequired;
    [Interface(typeof(ISatisfiable))]
    [SerializeField]
    private Component _satisfiableRequired;
    /// <summary>
    /// The hack-satisfaction result seen last, so HandleToggleHackHelper raises its events only on
    /// a change and not on every toggle.
    /// </summary>
    private bool _wasToggleHacksRequiredSatisfied = false;

    [SerializeField]
    private string _customNoAccessResonse = string.Empty;

    [SerializeField]
    private string _onUsedMessage = string.Empty;
    [SerializeField]
    private float _onUsedMessageTime = UIToastMessage.DefaultDisplayTime;

    [SerializeField]
    private string _onNotSatisfiedMessage = string.Empty;
    [SerializeField]
    private float _onNotSatisfiedMessageTime = UIToastMessage.DefaultDisplayTime;

    [SerializeField]
    private int _hackerLevelRequired = 0;

    /// <summary>
    /// One required hack. IsSatisfied_HacksRequired counts it as met when the hack's activation
    /// differs from mustNotBeHacked, or when the hack is perma-shut-down.
    /// </summary>
    [System.Serializable]
    public class RequiredToggleHack
    {
        public ToggleHack toggleHack;
        public bool mustNotBeHacked;
    }
    
#region Events
    public delegate void EventHacksRequiredStateChanged();
    public event EventHacksRequiredStateChanged OnHacksRequiredSatisfied;
    public event EventHacksRequiredStateChanged OnHacksRequiredNotSatisfied;

    public delegate void PermaSatisfiedDelegate();
    public event PermaSatisfiedDelegate HandleOnPermaSatisfied;
#endregion // Events

#region Getters/Setters
    public bool PermaRestrictedAuthority
    {
        get { return _permaRestrictedAuthority; }
    }

    public bool IgnoreSavedPermaRestrictedSetting
    {
        get { return _ignoreSavedPermaRestrictedSetting; }
        set { _ignoreSavedPermaRestrictedSetting = value; }
    }

    public int HackerLevelRequired
    {
        get { return _hackerLevelRequired; }
    }

    public string CustomNoAccessResonse
    {
        get { return _customNoAccessResonse; }
    }

    /// <summary>
    /// Reads the serialized _permaRestricted, while DoesActorSatisfy checks
    /// _permaRestrictedAuthority for non-player actors.
    /// </summary>
    public bool NPCRestricted
    {
        get { return _npcObeyPermaRestricted && _permaRestricted; }
    }
#endregion // Getters/Setters

    /// <summary>
    /// Only REGULAR and SCENARIO pass IsSatisfied. A generic NOT_SATISFIED comes from
    /// perma-restriction, a failing ISatisfiable, a null actor or a restricted NPC.
    /// </summary>
    public enum ESatisfaction
    {
        NOT_SATISFIED = 0x0000,
        REGULAR = 0x0001,
        SCENARIO = 0x0002,
        NOT_SATISFIED_HACK = 0x0003,
        NOT_SATISFIED_ITEM = 0x0004,
        NOT_SATISFIED_PIN = 0x0005,
        NOT_SATISFIED_HACKERLEVEL = 0x0006,
    };

    /// <summary>
    /// Works by excluding the failure codes, so any value outside the five listed failures,
    /// including an out-of-range cast, counts as satisfied.
    /// </summary>
    public static bool IsSatisfied(ESatisfaction satisfaction)
    {
        return satisfaction != ESatisfaction.NOT_SATISFIED_HACK &&
            satisfaction != ESatisfaction.NOT_SATISFIED_ITEM &&
            satisfaction != ESatisfaction.NOT_SATISFIED_PIN &&
            satisfaction != ESatisfaction.NOT_SATISFIED &&
            satisfaction != ESatisfaction.NOT_SATISFIED_HACKERLEVEL;
    }

#region Unity Methods
    /// <summary>
    /// With the ignore flag set, the authority keeps its current value instead of taking the
    /// restored _permaRestricted. A restored perma-satisfied state is applied again through
    /// OnPermaSatisfied, so the hacks are shut down and listeners are notified; otherwise the hack
    /// baseline is recomputed here, because Start skips that step for objects that
    /// SerializationHelper reports as deserialized.
    /// </summary>
    private void OnDeserialized()
    {
        if (!_ignoreSavedPermaRestrictedSetting)
        {
            _permaRestrictedAuthority = _permaRestricted;
        }

        if (_permaSatisfied)
        {
            OnPermaSatisfied();
        }
        else
        {
            _wasToggleHacksRequiredSatisfied = IsSatisfied_HacksRequired();
        }
    }

    private void Awake()
    {
        _permaRestrictedAuthority = _permaRestricted;
    }

    private void Start()
    {
        if (!SerializationHelper.IsDeserialized(this.gameObject))
        {
            _wasToggleHacksRequiredSatisfied = IsSatisfied_HacksRequired();
        }
    }

    private void OnDestroy()
    {
        _toggleHacksRequired = null;
        HandleOnPermaSatisfied = null;
        OnHacksRequiredSatisfied = null;
    }

    /// <summary>
    /// Uses &amp;= instead of &amp;&amp; so every validator runs and logs its own errors even after
    /// an earlier one has failed.
    /// </summary>
    private bool ValidateRestrictions()
    {
        bool valid = true;

        valid &= Validate_HackerLevelRequired();
        valid &= Validate_ItemsRequired();
        valid &= Validate_HacksRequired();

        return valid;
    }

    private void OnEnable()
    {
        OnEnable_HacksRequired();
    }

    private void OnDisable()
    {
        OnDisable_HacksRequired();
    }
#endregion

#region Authoring Helpers
    /// <summary>
    /// Sets the serialized flag and the effective authority together, so the checks see the new
    /// value at once.
    /// </summary>
    public void ForcePermaRestricted(bool value)
    {
        _permaRestricted = value;
        _permaRestrictedAuthority = value;
    }
#endregion

#region Restrictions
    /// <summary>
    /// Reports whether any restriction is configured, not whether it is currently met. Each ternary
    /// keeps a true result and otherwise evaluates the next check. The satisfiable check here only
    /// tests for a non-null component.
    /// </summary>
    public bool IsRestrictive()
    {
        if (_permaSatisfied)
        {
            return false;
        }

        bool restricted = _permaRestrictedAuthority;

        restricted = restricted ? restricted : IsRestrictive_HackerLevelRequired();
        restricted = restricted ? restricted : IsRestrictive_ItemsRequired();
        restricted = restricted ? restricted : IsRestrictive_HacksRequired();
        restricted = restricted ? restricted : (_satisfiableRequired != null);

        return restricted;
    }

    /// <summary>
    /// Shared checks run in this order: perma-restriction, toggle hacks, items, then the
    /// ISatisfiable component. Each runs only if all earlier ones passed, so the code names the
    /// first failure; e.g. hacks met but an item missing gives NOT_SATISFIED_ITEM, with failedData
    /// set to the first missing BaseItem. Hacker level is not checked here.
    /// </summary>
    private ESatisfaction DoesSatisfy(out object failedData, MasterInventory inventory)
    {
        failedData = null;

        ESatisfaction satisfaction = ESatisfaction.NOT_SATISFIED;
        // When perma-restricted, satisfied starts false and every later check is skipped, which
        // leaves NOT_SATISFIED.
        bool satisfied = !_permaRestrictedAuthority;

        if (satisfied)
        {
            satisfied = IsSatisfied_HacksRequired();
            satisfaction = satisfied ? satisfaction : ESatisfaction.NOT_SATISFIED_HACK;
        }

        if (satisfied)
        {
            BaseItem firstItemNotFound;
            satisfied = DoesSatisfy_ItemsRequired(inventory, out firstItemNotFound);
            satisfaction = satisfied ? satisfaction : ESatisfaction.NOT_SATISFIED_ITEM;
            if (!satisfied && firstItemNotFound != null)
            {
                failedData = firstItemNotFound;
            }
        }

        if (satisfied)
        {
            satisfied = IsSatisfied_SatisfiableRequired();
            satisfaction = satisfied ? satisfaction : ESatisfaction.NOT_SATISFIED;
        }

        // Success is turned into REGULAR because satisfaction still holds its initial
        // NOT_SATISFIED when every check has passed.
        satisfaction = satisfied ? ESatisfaction.REGULAR : satisfaction;
        return satisfaction;
    }

    public ESatisfaction DoesActorSatisfy(Actor actor, bool testOnly = false)
    {
        object failedData;
        return DoesActorSatisfy(actor, out failedData, testOnly);
    }

    /// <summary>
    /// A null actor leaves NOT_SATISFIED. The player goes through the inventory checks, the hacker
    /// level and the escort override; other actors pass unless they obey perma-restriction while
    /// the authority is set.
    /// </summary>
    public ESatisfaction DoesActorSatisfy(Actor actor, out object failedData, bool testOnly = false)
    {
        failedData = null;
        ESatisfaction satisfaction = ESatisfaction.NOT_SATISFIED;
        if (_permaSatisfied)
        {
            satisfaction = ESatisfaction.REGULAR;
        }
        else
        {
            if (actor != null)
            {
                if (actor.IsPlayer())
                {
                    // Wraps the actor's own inventory, filtered by GetPlayerActorInventoryItems,
                    // so that DoesSatisfy can search it for the required item IDs.
                    MasterInventory masterInventory = new MasterInventory(null, null);
                    masterInventory.SwapInInventory(actor.GetInventory(), CommonItemFilters.GetPlayerActorInventoryItems, null, true);
                    satisfaction = DoesSatisfy(out failedData, masterInventory);
                    if (IsSatisfied(satisfaction))
                    {
                        // The player's hacker level is compared against the requirement.
                        bool isLevelSatisfied = DoesPlayerSatisfy_HackerLevelRequired();
                        if (!isLevelSatisfied)
                        {
                            isLevelSatisfied = false;
                            satisfaction = ESatisfaction.NOT_SATISFIED_HACKERLEVEL;
                        }
                    }

                    // Any failure, including a hacker-level one, becomes SCENARIO when the escort
                    // override is enabled and the actor is in the escort process.
                    if (satisfaction != ESatisfaction.REGULAR)
                    {
                        bool scenarioSatisfied = DoesActorSatisfy_ScenarioRequired(actor);
                        satisfaction = scenarioSatisfied ? ESatisfaction.SCENARIO : satisfaction;
                    }
                }
                else if (_npcObeyPermaRestricted && _permaRestrictedAuthority)
                {
                    satisfaction = ESatisfaction.NOT_SATISFIED;
                }
                else
                {
                    satisfaction = ESatisfaction.REGULAR;
                }
            }

            // Only REGULAR latches; a SCENARIO pass or a testOnly probe leaves the object
            // unchanged. A non-player actor that reaches REGULAR can latch it as well.
            if (satisfaction == ESatisfaction.REGULAR && !testOnly)
            {
                if (_staysUnrestrictedWhenSatisfied)
                {
                    ModificationTracker.NotifyChange(this);
                    OnPermaSatisfied();
                }
            }
        }

        return satisfaction;
    }

    public ESatisfaction DoesPlayerSatisfy(bool testOnly = false)
    {
        object data;
        return DoesPlayerSatisfy(out data, testOnly);
    }

    /// <summary>
    /// Runs the same checks as the player branch of DoesActorSatisfy, but against the
    /// ProgressionMgr player inventory and without the escort override, so it never returns
    /// SCENARIO.
    /// </summary>
    public ESatisfaction DoesPlayerSatisfy(out object failedData, bool testOnly = false)
    {
        ESatisfaction satisfaction;
        if (_permaSatisfied)
        {
            satisfaction = ESatisfaction.REGULAR;
            failedData = null;
        }
        else
        {
            MasterInventory masterInventory = new MasterInventory(null, null);
            masterInventory.SwapInInventory(GlobalSingletonWrapper<ProgressionMgr>.Instance.PlayerInventory, CommonItemFilters.GetPlayerInventoryDataItems, null, true);
            satisfaction = DoesSatisfy(out failedData, masterInventory);
            if (IsSatisfied(satisfaction))
            {
                bool fails = !DoesPlayerSatisfy_HackerLevelRequired();
                if (fails)
                {
                    satisfaction = ESatisfaction.NOT_SATISFIED_HACKERLEVEL;
                }
            }
            if (satisfaction == ESatisfaction.REGULAR && !testOnly)
            {
                if (_staysUnrestrictedWhenSatisfied)
                {
                    ModificationTracker.NotifyChange(this);
                    OnPermaSatisfied();
                }
            }
        }

        return satisfaction;
    }

    /// <summary>
    /// The flag is set and the hack handlers are unsubscribed before the hacks are shut down, so
    /// toggles caused by the shutdown raise no events here; listeners are invoked last.
    /// </summary>
    private void OnPermaSatisfied()
    {
        _permaSatisfied = true;
        OnPermaSatisfied_HacksRequired();

        if (HandleOnPermaSatisfied != null)
        {
            HandleOnPermaSatisfied();
        }
    }

    /// <summary>
    /// A manual path to the same latch that the satisfaction checks use, applied whatever
    /// _staysUnrestrictedWhenSatisfied says.
    /// </summary>
    public void SetPermaSatisfied()
    {
        ModificationTracker.NotifyChange(this);
        OnPermaSatisfied();
    }
#endregion // Restrictions

    /// <summary>
    /// Spends the required items after a use. Each consumable found is consumed once and plays its
    /// used cue if the actor's dialog sheet has that cue; each one-use collectible loses one from
    /// its stack, or is discarded if not stackable. Other collectibles, and IDs the actor lacks,
    /// are left alone.
    /// </summary>
    public void OnUsed(Actor actor)
    {
        for (int idx = 0; idx < _itemsRequired.Count; ++idx)
        {
            MasterInventory inventory = actor.GetInventory();
            BaseItemInstance iteminstance = inventory.GetItemInstanceIfExists(_itemsRequired[idx]);

            if (iteminstance != null)
            {
                ConsumableItem consumable = iteminstance as ConsumableItem;
                if (consumable != null)
                {
                    if (consumable.CanConsume() && consumable.Consume())
                    {
                        string usedCue = ItemCueMapping.GetUsedCueForItem(consumable.BaseItem);
                        if (DialogManager.DoesCueExist(actor.GetWildDialogSheet(), usedCue))
                        {
                            actor.PlayDialog(actor.GetWildDialogSheet(), usedCue);
                        }
                    }
                }
                else
                {
                    CollectibleItem key = iteminstance as CollectibleItem;
                    if (key != null && key.IsOneUse)
                    {   
                        if (key.BaseItem.IsStackable)
                        {
                            key.AdjustQuantity(-1);
                        }
                        else
                        {
                            inventory.DiscardItem(key.BaseItem);
                        }
                    }
                }   
            }
        }
    }

    public void OnNotSatisfied(Actor actor)
    {
    }

#region Scenarios
    /// <summary>
    /// Always false unless the confinement escort override is enabled.
    /// </summary>
    private bool DoesActorSatisfy_ScenarioRequired(Actor actor)
    {
        return _confinementEscortOverride ? actor.IsInEscortProcess() : false;
    }
#endregion

#region Hacker Level
    /// <summary>
    /// Only levels above 5 fail: zero or negative values are not restrictive, and 1 through 5 are
    /// accepted, so 6 returns false.
    /// </summary>
    private bool Validate_HackerLevelRequired()
    {
        if (!IsRestrictive_HackerLevelRequired())
        {
            return true;
        }
        else if (0 <= _hackerLevelRequired && _hackerLevelRequired <= 5)
        {
            return true;
        }

        return false;
    }

    public bool IsRestrictive_HackerLevelRequired()
    {
        return _hackerLevelRequired > 0;
    }

    /// <summary>
    /// Level 0 always passes. Otherwise the network mode's hackerLevel must reach the requirement;
    /// e.g. a requirement of 3 with level 2 fails, and with no NetworkMode instance the check
    /// fails.
    /// </summary>
    private bool DoesPlayerSatisfy_HackerLevelRequired()
    {
        if (!IsRestrictive_HackerLevelRequired())
        {
            return true;
        }
        else if (NetworkMode.Instance != null)
        {
            return NetworkMode.Instance.hackerLevel >= _hackerLevelRequired;
        }

        return false;
    }

    /// <summary>
    /// Returns an empty string when no level is required.
    /// </summary>
    private string Message_HackerLevelRequired(bool unlocked)
    {
        string str = string.Empty;
        if (IsRestrictive_HackerLevelRequired())
        {
            str = unlocked ? string.Format("Hacker Level Met {0}.", _hackerLevelRequired) : string.Format("Hacker Level NOT Met {0}.", _hackerLevelRequired);
        }
        return str;
    }
#endregion // Hacker Level

#region Item Restrictions
    /// <summary>
    /// Scans the required IDs in order and stops at the first whose collectible data links to
    /// another item. Returns true only when both outputs are set; when the result is false,
    /// baseItem can still hold the last item scanned.
    /// </summary>
    public bool GetRestrictingItem(out BaseItem baseItem, out BaseItem restrictionItem)
    {
        restrictionItem = null;
        baseItem = null;
        if (_itemsRequired != null)
        {
            for (int i = 0; i < _itemsRequired.Count; ++i)
            {
                string restrictedItemID = _itemsRequired[i];
                if (!string.IsNullOrEmpty(restrictedItemID))
                {
                    if (GetLinkedItem(restrictedItemID, out baseItem, out restrictionItem))
                    {
                        break;
                    }
                }
            }
        }

        return baseItem != null && restrictionItem != null;
    }

    /// <summary>
    /// linkedItem comes from the collectible data's _linkedItemID; a missing collectible entry or
    /// an empty link gives null and false, while baseItem is set in either case.
    /// </summary>
    private bool GetLinkedItem(string restrictedItemID, out BaseItem baseItem, out BaseItem linkedItem)
    {
        baseItem = ItemDatabase.Instance.GetBaseItem(restrictedItemID);
        CollectibleItem.ConstructData restrictedItemData = ItemDatabase.Instance.GetCollectibleData(restrictedItemID);
        if (restrictedItemData != null)
        {
            string linkedItemID = ItemDatabase.Instance.GetCollectibleData(restrictedItemID)._linkedItemID;
            if (!string.IsNullOrEmpty(linkedItemID))
            {
                linkedItem = ItemDatabase.Instance.GetBaseItem(linkedItemID);
            }
            else
            {
                linkedItem = null;
            }
        }
        else
        {
            linkedItem = null;
        }

        return linkedItem != null;
    }

	// Item Restrictions
	private bool Validate_ItemsRequired()
	{
		if (!IsRestrictive_ItemsRequired())
		{
			return true;
		}

		// Keeps looping after a failure, so every invalid ID is logged and not just the first one.
		bool result = true;
        for (int i = 0; i < _itemsRequired.Count; ++i)
        {
            string itemID = _itemsRequired[i];
            if (!ItemDatabase.Instance.ValidateBaseItem(itemID))
            {
                Debug.LogError("[UsageRestrictions] Validate_ItemsRequired - Item specified is invalid: '" + itemID + "'.", this);
                result = false;
            }
        }
        return result;
    }

    public bool IsRestrictive_ItemsRequired()
    {
        return _itemsRequired != null && _itemsRequired.Count > 0;
    }

    /// <summary>
    /// No required items passes even with a null inventory; when items are required, a null
    /// inventory fails.
    /// </summary>
    private bool DoesSatisfy_ItemsRequired(MasterInventory inventory, out BaseItem firstItemNotFound)
    {
        firstItemNotFound = null;
        if (!IsRestrictive_ItemsRequired())
        {
            return true;
        }

        if (inventory != null)
        {
            return inventory.HasItems(_itemsRequired, out firstItemNotFound);
        }

        return false;
    }

    /// <summary>
    /// E.g. prefix "Needs" with items A and B builds "Needs A, B."; an ID missing from the database
    /// is shown as the raw ID.
    /// </summary>
    private string Message_ItemsRequired(string prefix)
    {
        string ret = string.Empty;
        if (IsRestrictive_ItemsRequired())
        {
            ret += prefix;
            bool firstItem = true;
            foreach (string item in _itemsRequired)
            {
                BaseItem baseItem = ItemDatabase.Instance.GetBaseItem(item);
                string itemName = baseItem != null ? baseItem.DisplayName : item;
                string itemFormat = firstItem ? " {0}" : ", {0}";
                firstItem = false;
                ret += string.Format(itemFormat, itemName);
            }
            ret += ".";
        }

        return ret;
    }

    /// <summary>
    /// Case-sensitive ordinal match against each ID; the loop does not stop early, so duplicates
    /// still give a single true.
    /// </summary>
    public bool ItemsRequired_IsItemRequired(string itemID)
    {
        bool found = false;
        if (IsRestrictive_ItemsRequired())
        {
            for (int i = 0; i < _itemsRequired.Count; ++i)
            {
                if (string.Equals(_itemsRequired[i], itemID, System.StringComparison.Ordinal))
                {
                    found = true;
                }
            }
        }

        return found;
    }    
    // End
    //~~~~~~~~~~~~~~~~~~~~~

    // Toggle Hack Restrictions
    public void ResetHacksRequired()
    {
        // Calls ForceToggle(mustNotBeHacked) on each hack whose activation differs from
        // mustNotBeHacked; an activation equal to mustNotBeHacked is what
        // IsSatisfied_HacksRequired treats as unmet. The baseline is refreshed afterwards, so the
        // next toggle event is compared against the reset state.
        for (int i = 0; i < _toggleHacksRequired.Count; ++i)
        {
            RequiredToggleHack requiredHack = _toggleHacksRequired[i];
            if (requiredHack != null)
            {
                if (requiredHack.toggleHack.IsActivated() != requiredHack.mustNotBeHacked)
                {
                    requiredHack.toggleHack.ForceToggle(requiredHack.mustNotBeHacked);
                }
            }
        }
        _wasToggleHacksRequiredSatisfied = IsSatisfied_HacksRequired();
    }

    /// <summary>
    /// Sets OverrideDisabled on the hack of every non-null entry.
    /// </summary>
    public void HacksRequired_SetOverrideDisabled(bool disabled)
    {
        for (int i = 0; i < _toggleHacksRequired.Count; ++i)
        {
            RequiredToggleHack requiredHack = _toggleHacksRequired[i];
            if (requiredHack != null)
            {
                requiredHack.toggleHack.OverrideDisabled = disabled;
            }
        }
    }

	private bool Validate_HacksRequired()
	{
		if (!IsRestrictive_HacksRequired())
		{
			return true;
		}

        bool result = true;
        // Walks backwards so that RemoveAt does not shift entries not yet visited; entries without
        // a hack are dropped, and the result reports that some were.
        for (int i = _toggleHacksRequired.Count - 1; i >= 0; --i)
        {
            if (_toggleHacksRequired[i].toggleHack == null)
            {
                _toggleHacksRequired.RemoveAt( i );
                result = false;
            }
        }
		return result;
	}

    /// <summary>
    /// These subscriptions stay paired with the removals in OnDisable_HacksRequired, which
    /// OnPermaSatisfied also calls before it shuts the hacks down.
    /// </summary>
    private void OnEnable_HacksRequired()
    {
        if (IsRestrictive_HacksRequired())
        {
            foreach (RequiredToggleHack hack in _toggleHacksRequired)
            {
                hack.toggleHack.OnToggleHackActivated  += HandleToggleHackOnActivateHack;
                hack.toggleHack.OnToggleHackDeactivated += HandleToggleHackOnDeactivateHack;
            }
        }
    }

    private void OnDisable_HacksRequired()
    {
        if (IsRestrictive_HacksRequired())
        {
            foreach (RequiredToggleHack hack in _toggleHacksRequired)
            {
                hack.toggleHack.OnToggleHackActivated  -= HandleToggleHackOnActivateHack;
                hack.toggleHack.OnToggleHackDeactivated -= HandleToggleHackOnDeactivateHack;
            }
        }
    }

    private void HandleToggleHackOnActivateHack(BioHack bioHack)
    {
        HandleToggleHackHelper(bioHack);
    }

    private void HandleToggleHackOnDeactivateHack(BioHack bioHack)
    {
        HandleToggleHackHelper(bioHack);
    }

    /// <summary>
    /// OnHacksRequiredSatisfied fires only on a change from unmet to met, and
    /// OnHacksRequiredNotSatisfied only on the reverse; once perma-satisfied, nothing is raised or
    /// updated.
    /// </summary>
    private void HandleToggleHackHelper(BioHack bioHack)
    {
        if (!_permaSatisfied)
        {
	        if (IsSatisfied_HacksRequired())
	        {
	            if (!_wasToggleHacksRequiredSatisfied &&
	                OnHacksRequiredSatisfied != null)
	            {
	                OnHacksRequiredSatisfied();
	            }
	            _wasToggleHacksRequiredSatisfied = true;
	        }
	        else
	        {
	            if (_wasToggleHacksRequiredSatisfied &&
	                OnHacksRequiredNotSatisfied != null)
	            {
	                OnHacksRequiredNotSatisfied();
	            }
	            _wasToggleHacksRequiredSatisfied = false;
	        }
	    }
    }

    public bool IsRestrictive_HacksRequired()
    {
        return _toggleHacksRequired != null && _toggleHacksRequired.Count > 0;
    }

    /// <summary>
    /// An empty or null list passes, and a perma-shut-down hack always counts as met. E.g.
    /// mustNotBeHacked false with the hack not activated is unmet; the loop stops at the first
    /// unmet entry.
    /// </summary>
    private bool IsSatisfied_HacksRequired()
    {
        if (!IsRestrictive_HacksRequired())
        {
            return true;
        }

        bool result = true;
        foreach (RequiredToggleHack requiredHack in _toggleHacksRequired)
        {
            bool unhackedDesired  = !requiredHack.mustNotBeHacked && !requiredHack.toggleHack.IsActivated();
            bool hackedDesired = requiredHack.mustNotBeHacked && requiredHack.toggleHack.IsActivated();

            if ((unhackedDesired || hackedDesired) && !requiredHack.toggleHack.IsPermaShutdown)
            {
                result = false;
                break;
            }
        }
        return result;
    }

	private void OnPermaSatisfied_HacksRequired()
	{
		if (IsRestrictive_HacksRequired())
	    {
	        OnDisable_HacksRequired();

	        for (int i = 0; i < _toggleHacksRequired.Count; ++i)
	        {
	            RequiredToggleHack requiredHack = _toggleHacksRequired[i];
				if (requiredHack != null)
				{
					requiredHack.toggleHack.PermaShutdownHack();
				}
	        }
	    }
	}

    /// <summary>
    /// Returns the hack of the first entry that has one, skipping null entries; returns null when
    /// there is none.
    /// </summary>
    public ToggleHack GetFirstHackRequired()
    {
        ToggleHack hack = null;
        for (int i = 0; i < _toggleHacksRequired.Count; ++i)
        {
            RequiredToggleHack requiredHack = _toggleHacksRequired[i];
			if (requiredHack != null && requiredHack.toggleHack != null)
			{
				hack = requiredHack.toggleHack;
				break;
			}
        }
        return hack;
    }

    private string Message_HacksRequired(bool unlocked)
    {
        string str = string.Empty;
        if (IsRestrictive_HacksRequired())
        {
            str = unlocked ? "Remotely activated!" : "Remote activation required.";
        }
        return str;
    }    
    // End
    //~~~~~~~~~~~~~~~~~~~~~

    // Satisfiable Restrictions
    public bool IsRestrictive_SatisfiableRequired()
    {
        // True only when the component implements ISatisfiable, unlike IsRestrictive, which only
        // checks for a non-null component.
        return _satisfiableRequired != null && _satisfiableRequired is ISatisfiable;
    }

    /// <summary>
    /// A missing component, or one that does not implement ISatisfiable, counts as satisfied.
    /// </summary>
    private bool IsSatisfied_SatisfiableRequired()
    {
        ISatisfiable satisfiable = _satisfiableRequired as ISatisfiable;
        return satisfiable == null || satisfiable.IsSatisfied();
    }    
    // End
    //~~~~~~~~~~~~~~~~~~~~~
#endregion
}
