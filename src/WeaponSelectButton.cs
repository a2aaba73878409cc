/*
 * Drives the weapon selector in the network UI. It shows the equipped weapon with its ammo count,
 * opens a column of slots for the other weapons, and equips or unequips the one clicked. Start
 * subscribes to the active inventory's equip event, builds one slot per UIWeaponId value plus a
 * separate set-mine button, and refreshes the display a frame later. Each equip hooks the new
 * item's discard, ownership and quantity events, and all of those paths end in RefreshUI, which
 * derives the static equipped id from the equipped item's base item. ShowButtonSlots,
 * HandleOnSlotClick and RefreshSetMineButton then read that id to decide what is shown, which
 * sound plays and whether the mine button appears.
 */
using UnityEngine;
using System;
using System.Collections;

public class WeaponSelectButton : EquipmentSelectButtonBase
{
	/// <summary>
	/// Vertical spacing between shown slots in the row formula of ShowButtonSlots.
	/// </summary>
	private const int SLOT_Y_OFFSET = 118;
	private const int SLOT_INITIAL_OFFSET = 25;	//So the top button is within the border.
	
	/// <summary>
	/// Slot indices are cast straight to these values, so the values must stay 0 to 4 with no gaps.
	/// SleepMine is 3 and Taser2 is 4, and Enum.GetNames lists names in value order, so SleepMine's
	/// slot comes before Taser2's.
	/// </summary>
	public enum UIWeaponId
	{
		Pickpocket = 0,
		Spray = 1,
		Taser = 2,
		Taser2 = 4,
		SleepMine = 3,
	}
	
	/// <summary>
	/// Static, so every instance reads the same value. Only RefreshUI writes it, falling back to
	/// Pickpocket when nothing recognised is equipped.
	/// </summary>
	private static UIWeaponId _equippedUIWeaponId;
	public static UIWeaponId EquippedUIWeaponId
	{
		get
		{
			return _equippedUIWeaponId;
		}
	}

    /// <summary>
    /// The one item whose events are currently hooked. SubscribeToItem detaches the previous item
    /// before hooking a new one, so handlers don't pile up across equips.
    /// </summary>
    private BaseItemInstance _subscribedToItem;
	
	[SerializeField]
	private GameObject _mineSetPrefab;
	
	[SerializeField]
    private float _slotXOffset;
    [SerializeField]
    private float _slotTweenDelay;
    [SerializeField]
    private float _slotTweenDuration;
    [SerializeField]
    private iTween.EaseType _slotTweenEaseType;
    [SerializeField]
    private GameObject _setMineButtonPrefab;
    /// <summary>
    /// Slot component of the instantiated set-mine button. It stays null if the prefab or the
    /// component is missing, and every path that uses it runs inside a null check.
    /// </summary>
    private UINetworkButtonSlot _setMineButtonNetworkSlot;
    [SerializeField]
    private Vector3 _setMineStartPositionOffset;
    [SerializeField]
    private Vector3 _setMineEndingPositionOffset;

    private UISprite _background;
    private UINetworkNotify _notifier;

    // Called once after Awake, before Update
    protected override void Start()
    {
        // Call the parent Start Method
        base.Start();

        // Equip events are what drive RefreshUI after startup; with no inventory here, nothing is
        // hooked.
        if ( _activeInventory != null )
        {
            _activeInventory.OnItemEquipped += OnItemEquipped;
        }

        // Wait one frame for the Active Inventory to get initialized
        StartCoroutine(RefreshUIAfterDelay());

        // Instantiate and link buttons
        string[] wepNames = System.Enum.GetNames(typeof(UIWeaponId));
        // GetNames yields five names in value order, so slot i lines up with (UIWeaponId)i as the
        // later casts assume.
        InstantiateButtonSlots(wepNames.Length, wepNames);

        InstantiateMineSetButton();

        // Must follow InstantiateButtonSlots, because it only walks slots already present in
        // _uiButtonSlots.
        SetSlotTweenInformation();

        // Mine button visibility depends on the control state, so a state change re-evaluates it.
        NetworkMode.OnChangeControlState += RefreshSetMineButton;
        
        // Both components are fetched before the gamepad check because OnGamepadModeChanged uses
        // them straight away.
        _background = GetComponent<UISprite>();
        _notifier = GetComponent<UINetworkNotify>();
        if (InGameOptions.Instance.GamepadMode)
        {
            OnGamepadModeChanged(true);
        }
        InGameOptions.Instance.OnGamepadModeChanged += OnGamepadModeChanged;
    }
	
	/// <summary>
	/// Gamepad shrink factor; the ammo graphics and the button sprite use SCALE + 0.05, which is
	/// 0.75.
	/// </summary>
	private const float SCALE = 0.7f;
	/// <summary>
	/// Acts only when gamepad mode turns on. Anchors shrink to 70 percent and ammo graphics to 75
	/// percent, truncated to whole pixels, so an anchor of 45 becomes 31 and a 40-pixel sprite
	/// becomes 30.
	/// </summary>
	private void OnGamepadModeChanged(bool gamepadMode)
	{
		if (gamepadMode)
		{
			_background.leftAnchor.absolute = (int)(_background.leftAnchor.absolute * SCALE);
			_background.rightAnchor.absolute = (int)(_background.rightAnchor.absolute * SCALE);
			_background.topAnchor.absolute = (int)(_background.topAnchor.absolute * SCALE);
			_background.bottomAnchor.absolute = (int)(_background.bottomAnchor.absolute * SCALE);
			// The name label moves only vertically, scaled toward its parent's origin by the same
			// 0.7.
			_buttonNameLabel.transform.localPosition = new Vector3(_buttonNameLabel.transform.localPosition.x,
				_buttonNameLabel.transform.localPosition.y * SCALE, _buttonNameLabel.transform.localPosition.z);
			_ammoSprite.transform.localPosition = new Vector3(_ammoSprite.transform.localPosition.x * (SCALE + 0.05f),
				_ammoSprite.transform.localPosition.y * (SCALE + 0.05f), _ammoSprite.transform.localPosition.z);
			_ammoSprite.width = (int)(_ammoSprite.width * (SCALE + 0.05f));
			_ammoSprite.height = (int)(_ammoSprite.height * (SCALE + 0.05f));
			_ammoBorder.transform.localPosition = new Vector3(_ammoBorder.transform.localPosition.x * (SCALE + 0.05f),
				_ammoBorder.transform.localPosition.y * (SCALE + 0.05f), _ammoBorder.transform.localPosition.z);
			_ammoBorder.width = (int)(_ammoBorder.width * (SCALE + 0.05f));
			_ammoBorder.height = (int)(_ammoBorder.height * (SCALE + 0.05f));
			_notifier.RepositionNotifyIconForGamepad();
		}
	}

    /// <summary>
    /// Detaches every handler that Start and SubscribeToItem attached, so no event calls into a
    /// destroyed component; base.OnDestroy runs last.
    /// </summary>
    protected override void OnDestroy()
    {
        if ( _activeInventory != null )
        {
            _activeInventory.OnItemEquipped -= OnItemEquipped;
            _activeInventory = null;
        }

        // Drop weapons
        UnsubscribeFromItem();

        NetworkMode.OnChangeControlState -= RefreshSetMineButton;
        InGameOptions.Instance.OnGamepadModeChanged -= OnGamepadModeChanged;
        base.OnDestroy();
    }

    /// <summary>
    /// Rehooks to the newly equipped item before refreshing, so later discard, ownership and
    /// quantity changes on it also refresh the display.
    /// </summary>
    private void OnItemEquipped(BaseItemInstance item)
    {
        SubscribeToItem(item);

        // Clear weapon notifies
        UINetworkNotifyList.ClearNotify(UINetworkNotify.ENotifyType.Weapon);

        RefreshUI();
    }

    /// <summary>
    /// A null item leaves nothing hooked and _subscribedToItem null.
    /// </summary>
    private void SubscribeToItem(BaseItemInstance item)
    {
        UnsubscribeFromItem();

        if (item != null)
        {
            item.OnItemDiscard += OnWeaponDiscard;
            item.OnItemOwnershipChange += OnWeaponOwnershipChange;
            item.OnItemQuantityChange += OnWeaponQuantityChange;
        }

        _subscribedToItem = item;
    }

    private void UnsubscribeFromItem()
    {
        if (_subscribedToItem != null)
        {
            _subscribedToItem.OnItemDiscard -= OnWeaponDiscard;
            _subscribedToItem.OnItemOwnershipChange -= OnWeaponOwnershipChange;
            _subscribedToItem.OnItemQuantityChange -= OnWeaponQuantityChange;
        }

        _subscribedToItem = null;
    }
		
    protected override string GetOpenAudioCue()
    {
        return "UI_Weapon_Open";
    }

    protected override string GetCloseAudioCue()
    {
        return "UI_Weapon_Close";
    }

    /// <summary>
    /// Opening walks every slot but shows only those that IsSupposedToShowWeaponSlot allows.
    /// numSlotsShown counts only shown slots, so hidden ones leave no gap in the column.
    /// </summary>
    protected override void ShowButtonSlots(bool show)
    {
        if (_uiButtonSlots != null)
        {
            int numSlotsShown = 0;
            for (int i = 0; i < _uiButtonSlots.Count; ++i)
            {
                if (show)
                {
                    if (IsSupposedToShowWeaponSlot((UIWeaponId)i))
                    {
                        // Only weapons that use ammo get a visible counter; the rest get 0 and a
                        // hidden counter.
                        if (ShouldShowAmmoCounter(i))
                        {
                            _uiButtonSlots[i].SetSpriteAndAmmo("weapon_network_", i, GetAmmoQuantity((UIWeaponId)i), true);
                        }
                        else
                        {
                            _uiButtonSlots[i].SetSpriteAndAmmo("weapon_network_", i, 0, false);
                        }
                        // Hotkey labels are attached only on desktop builds.
                        if (PlatformVersioningSystem.BuildPlatformUtil.IsDesktopPlatform())
                        {
                            _uiButtonSlots[i].SetPCHotkeyType(GetKeyBindingIDForUIWeaponID((UIWeaponId)i));
                        }
                        Vector2 startPos = new Vector2();
                        Vector2 endPos = new Vector2();
                        // Rows stack by shown count, not by slot index: the first shown slot sits
                        // at 1*118+25 = 143, the second at 261 and the third at 379. Each slides
                        // from x = _slotXOffset to 0 at a fixed height.
                        float newYPos = (numSlotsShown + 1) * SLOT_Y_OFFSET + SLOT_INITIAL_OFFSET;
                        startPos.y = newYPos;
                        startPos.x = _slotXOffset;
                        endPos.y = newYPos;
                        endPos.x = 0f;
                        _uiButtonSlots[i].StartingTweenOffset = startPos;
                        _uiButtonSlots[i].EndingTweenOffset = endPos;
                        _uiButtonSlots[i].SetLocalPositionVariables(true);
                        _uiButtonSlots[i].Show(i);
                        ++numSlotsShown;
                    }
                }
                else
                {
                    _uiButtonSlots[i].Hide(i);
                }
            }

            // The pending hide request is cleared on both open and close.
            _showingSlots = show;
            _hideSlotsRequested = false;

            // Clear weapon notifies
            UINetworkNotifyList.ClearNotify(UINetworkNotify.ENotifyType.Weapon);
        }
    }

    private bool ShouldShowAmmoCounter(int index)
    {
        UIWeaponId wepId = (UIWeaponId)index;
        return ShouldShowAmmoCounter(wepId);
    }

    /// <summary>
    /// True when the base item can stack above one. For a single-quantity item, it is true only
    /// when the inventory holds it as a WeaponItem that spends at least one ammo per shot. A
    /// missing base item, or a single-quantity item that isn't held, gives false.
    /// </summary>
    private bool ShouldShowAmmoCounter(UIWeaponId weaponId)
    {
        BaseItem item = ItemDatabase.Instance.GetBaseItem(GetItemDatabaseID(weaponId));
        if (item == null)
            return false;

        if (item.MaxQuantity > 1)
            return true;

        BaseItemInstance itemInstance = _activeInventory != null ? _activeInventory.GetItemInstanceIfExists(item) : null;
        WeaponItem weaponItem = itemInstance as WeaponItem;
        if (weaponItem == null)
            return false;

        return (weaponItem.AmmoPerShot >= 1);
    }
	
	/// <summary>
	/// Both taser ids share one selection key; IsSupposedToShowWeaponSlot lists at most one taser
	/// slot at a time. Unlisted ids give INVALID.
	/// </summary>
	private RepubliqueKeyBindingIdentifier GetKeyBindingIDForUIWeaponID(UIWeaponId wepID)
	{
		RepubliqueKeyBindingIdentifier result;
		switch (wepID)
		{
		case UIWeaponId.Pickpocket:	
			result = RepubliqueKeyBindingIdentifier.WEAPON_SELECT_PICKPOCKET;
			break;
		case UIWeaponId.Spray:	
			result = RepubliqueKeyBindingIdentifier.WEAPON_SELECT_PEPPER_SPRAY;
			break;
		case UIWeaponId.Taser:	
			result = RepubliqueKeyBindingIdentifier.WEAPON_SELECT_TASER;
			break;
		case UIWeaponId.Taser2:
					result = RepubliqueKeyBindingIdentifier.WEAPON_SELECT_TASER;
			break;
		case UIWeaponId.SleepMine:	
			result = RepubliqueKeyBindingIdentifier.WEAPON_SELECT_SLEEP_MINE;
			break;
		default:
			result = RepubliqueKeyBindingIdentifier.INVALID;
			break;
		}
		return result;
	}

    /// <summary>
    /// The mine button is re-evaluated after the base class sets slot states, because its
    /// visibility depends on _showingSlots.
    /// </summary>
    protected override void SetButtonStates(bool state)
    {
        base.SetButtonStates(state);
        RefreshSetMineButton();
    }

    /// <summary>
    /// Returns false without acting when hope input is disabled or an equip fails; a Pickpocket
    /// click always succeeds. The cue follows _equippedUIWeaponId, which only RefreshUI updates, so
    /// it reflects whatever that refresh last recorded.
    /// </summary>
    protected override bool HandleOnSlotClick(int nextWeaponID)
    {
        // Don't do anything if hacking is in progress
        if (AbcController.Instance.IsHopeInputEnabled())
		{
            UIWeaponId nextUIWeaponId = (UIWeaponId)nextWeaponID;
            if (nextUIWeaponId != UIWeaponId.Pickpocket)
            {
                // Equip the selected weapon.
                bool success = EquipWeapon(nextUIWeaponId);

                if (success)
                {
					// Spray and SleepMine share the same equip cue.
					if (_equippedUIWeaponId == UIWeaponId.Spray)
					{
						UINetwork.Instance.PlaySoundEffect("UI_PZero_Equip");
					}
					else if (_equippedUIWeaponId == UIWeaponId.Taser || _equippedUIWeaponId == UIWeaponId.Taser2)
					{
						UINetwork.Instance.PlaySoundEffect("UI_Taser_Equip");
					}
					else if(_equippedUIWeaponId == UIWeaponId.SleepMine)
					{
						UINetwork.Instance.PlaySoundEffect("UI_PZero_Equip");
					}

                    HideButtonSlotsAfterDelay();

                    return true;
                }
                else
                {
                    // Couldn't equip it; maybe you don't have any
                    return false;
                }
            }
            else
            {
                // Unequip the selected weapon.
                if ((UIWeaponId)_equippedUIWeaponId != UIWeaponId.Pickpocket)
				{
					// The cue is picked from the weapon about to be dropped, before
					// EquipItem(null) clears it.
					if (_equippedUIWeaponId == UIWeaponId.Spray)
					{
						UINetwork.Instance.PlaySoundEffect("UI_PZero_Unequip");
					}
					else if (_equippedUIWeaponId == UIWeaponId.Taser || _equippedUIWeaponId == UIWeaponId.Taser2)
					{
						UINetwork.Instance.PlaySoundEffect("UI_Taser_Unequip");
					}
					else if(_equippedUIWeaponId == UIWeaponId.SleepMine)
					{
						UINetwork.Instance.PlaySoundEffect("UI_PZero_Unequip");
					}
                    // Passing null unequips. This is skipped when Pickpocket already stands for
                    // the equipped state, but the slots still close.
                    _activeInventory.EquipItem((WeaponItem)null);
                }
                HideButtonSlotsAfterDelay();

                return true;
            }
        }
		return false;
	}
	
	/// <summary>
	/// Returns 0 when there is no inventory, when the id maps to no item (as for Pickpocket), or
	/// when the item isn't held; otherwise it returns the held quantity.
	/// </summary>
	private int GetAmmoQuantity(UIWeaponId uiWeaponId)
	{
		int ammoQuantity = 0;
		if (_activeInventory != null)
		{
			string itemID = GetItemDatabaseID(uiWeaponId);
			if (!string.IsNullOrEmpty(itemID))
			{
                BaseItemInstance itemInstance = _activeInventory.GetItemInstanceIfExists(itemID);
                ammoQuantity = (itemInstance == null ? 0 : itemInstance.Quantity);
			}
		}
		return ammoQuantity;
	}
	
	private void InstantiateMineSetButton()
	{
		// The field is overwritten with the instance, so after Start it refers to the scene copy
		// rather than the prefab.
		_setMineButtonPrefab = (GameObject)Instantiate(_setMineButtonPrefab);
		
		if (_setMineButtonPrefab != null)
		{
			_setMineButtonNetworkSlot = _setMineButtonPrefab.GetComponent<UINetworkButtonSlot>();
			
			if (_setMineButtonNetworkSlot != null)
			{
				// Reparenting through transform.parent keeps the world scale, so local scale is
				// reset to one afterwards.
				_setMineButtonNetworkSlot.transform.parent = this.transform;
				_setMineButtonNetworkSlot.transform.localScale = Vector3.one;
				
				SetMinePositionInformation(true);
				
				UILabel label = _setMineButtonNetworkSlot.GetComponentInChildren<UILabel>();
				if (label != null)
				{
					label.text = HardcodedLocalizedTextManager.getLocalizedString("WeaponSelectButton65794580");
				}
				
				_setMineButtonNetworkSlot.OnSlotClick += UseSleepMine;
				// Starts hidden; RefreshSetMineButton decides when it appears.
				_setMineButtonNetworkSlot.gameObject.SetActive(false);
			}
		}
	}

    /// <summary>
    /// Creation passes true and RefreshSetMineButton passes false to SetLocalPositionVariables.
    /// </summary>
    private void SetMinePositionInformation(bool setLocalPosition)
    {
        _setMineButtonNetworkSlot.StartingTweenOffset = _setMineStartPositionOffset;
        _setMineButtonNetworkSlot.EndingTweenOffset = _setMineEndingPositionOffset;
        _setMineButtonNetworkSlot.TweenDuration = _slotTweenDuration;
        _setMineButtonNetworkSlot.SetLocalPositionVariables(setLocalPosition);
    }

    private void SetSlotTweenInformation()
    {
        if (_uiButtonSlots != null)
        {
            for (int i = 0; i < _uiButtonSlots.Count; ++i)
            {
                _uiButtonSlots[i].TweenDelay = _slotTweenDelay;
                _uiButtonSlots[i].TweenDuration = _slotTweenDuration;
                _uiButtonSlots[i].TweenEaseType = _slotTweenEaseType;
            }
        }
    }
	
	/// <summary>
	/// Maps the equipped item's base item id to a UIWeaponId, using Pickpocket for none or unknown,
	/// then updates the ammo counter, sprite, mine button and name. Without an inventory or owner
	/// it hides the sprite and ammo and leaves the stored id untouched.
	/// </summary>
	private void RefreshUI()
	{
		if (_activeInventory != null && _activeInventory.Owner != null)
		{
		    if (_activeInventory.EquippedItem == null)
            {
                _equippedUIWeaponId = WeaponSelectButton.UIWeaponId.Pickpocket;
            }
            else if (_activeInventory.EquippedItem.CompareBaseItem("Taser_a_01"))
            {
                _equippedUIWeaponId = UIWeaponId.Taser;
            }
            else if (_activeInventory.EquippedItem.CompareBaseItem("Taser_a_02"))
            {
                _equippedUIWeaponId = UIWeaponId.Taser2;
            }
            else if (_activeInventory.EquippedItem.CompareBaseItem("PepperSpray"))
            {
                _equippedUIWeaponId = UIWeaponId.Spray;
            }
            else if (_activeInventory.EquippedItem.CompareBaseItem("SleepMine"))
            {
                _equippedUIWeaponId = UIWeaponId.SleepMine;
            }
            else
            {
                _equippedUIWeaponId = UIWeaponId.Pickpocket;
            }

            if (ShouldShowAmmoCounter(_equippedUIWeaponId))
			{
				// The counter shows the equipped item's quantity; a quantity of 0 makes it strobe.
				ShowAmmoSprites(_activeInventory.EquippedItem.Quantity);
			}
			else
			{
				ShowAmmoSprites(false);
			}

            _buttonSprite.gameObject.SetActive(true);
            _buttonSprite.spriteName = "weapon_network_" + (int)_equippedUIWeaponId;
            // MakePixelPerfect resets the sprite to its native size, so the gamepad shrink has to
            // come after it; a sprite 100 wide becomes 75.
            _buttonSprite.MakePixelPerfect();
			if (InGameOptions.Instance.GamepadMode)
			{
				_buttonSprite.width = (int)(_buttonSprite.width * (SCALE+0.05f));
				_buttonSprite.height = (int)(_buttonSprite.height * (SCALE+0.05f));
			}
			
			RefreshSetMineButton();

            if (_buttonNameLabel != null)
            {
                _buttonNameLabel.text = GetWeaponDisplayName(_equippedUIWeaponId);
            }
        }
        else
        {
            _buttonSprite.gameObject.SetActive(false);
            ShowAmmoSprites(false);
        }
    }

    private void ShowAmmoSprites(int ammoQuantity)
    {
        ShowAmmoSprites(true);

        // The sprite name carries the count, so 2 selects bullet1_2. A count of 0 starts the red
        // strobe and any other count stops it.
        _ammoSprite.spriteName = "bullet1_" + ammoQuantity;
        StrobeAmmoNumber(ammoQuantity == 0);
    }

    private void ShowAmmoSprites(bool show)
    {
        _ammoSprite.gameObject.SetActive(show);
        _ammoBorder.gameObject.SetActive(show);
    }

    private Coroutine _ammoStrobeCoroutine;
    /// <summary>
    /// Keeps at most one strobe running. Stopping also resets the colour to white, so the number
    /// isn't left mid-fade.
    /// </summary>
    private void StrobeAmmoNumber(bool strobe)
    {
        if (strobe)
        {
            if (_ammoStrobeCoroutine == null)
            {
                _ammoStrobeCoroutine = StartCoroutine(StrobeAmmoNumberCoroutine());
            }
        }
        else if (_ammoStrobeCoroutine != null)
        {
            StopCoroutine(_ammoStrobeCoroutine);
            _ammoStrobeCoroutine = null;
            _ammoSprite.color = Color.white;
        }
    }

    private IEnumerator StrobeAmmoNumberCoroutine()
    {
        float timer = 0.0f;

        while (true)
        {
            _ammoSprite.color = Color.Lerp(Color.red, Color.white, timer);
            yield return null;

            // Adding half of deltaTime makes one red-to-white sweep take two seconds before the
            // modulo snaps back to red; at 60 fps that is about 120 frames.
            timer += Time.deltaTime / 2;
            timer %= 1.0f;
        }
    }

	/// <summary>
	/// The discard, ownership and quantity events all just refresh the display.
	/// </summary>
	private void OnWeaponDiscard()
	{
		RefreshUI();
	}
	
	private void OnWeaponOwnershipChange()
	{
		RefreshUI();
	}
	
	private void OnWeaponQuantityChange()
	{
		RefreshUI();
	}
	
	/// <summary>
	/// Overload matching the control-state event signature; it ignores the argument and reads the
	/// current state instead.
	/// </summary>
	private void RefreshSetMineButton(NetworkMode.UserControlState controlState)
	{
		RefreshSetMineButton();
	}
	
	/// <summary>
	/// The mine button appears only while SleepMine is equipped, the weapon slots are closed and
	/// the control state is not Network; every other case hides it.
	/// </summary>
	private void RefreshSetMineButton()
	{
		if (_setMineButtonNetworkSlot != null)
		{
			if (_equippedUIWeaponId == UIWeaponId.SleepMine)
			{
				if(!_showingSlots && NetworkMode.Instance.ControlState != NetworkMode.UserControlState.Network)
				{
					SetMinePositionInformation(false);
					_setMineButtonNetworkSlot.Show(0);
				}
				else
				{
					_setMineButtonNetworkSlot.Hide(0);
				}
			}
			else
			{
				_setMineButtonNetworkSlot.Hide(0);
			}
		}
	}
	
	/// <summary>
	/// The int argument is ignored. Selection mode is exited whether or not the mine was placed,
	/// and the result reports only whether placement was attempted.
	/// </summary>
	private bool UseSleepMine(int useItem)
	{
		bool clickSuccess = false;
		Actor player = Actor.GetPlayer();
		
		if (player != null && AbcController.Instance.IsHopeInputEnabled())
		{
			//Place the mine
			player.PlaceMine();
			clickSuccess = true;
		}
		EquipmentSelectionMode.TryExit();
		
		return clickSuccess;
	}

	/// <summary>
	/// False without an inventory or when EquipItemByID fails; the only caller never passes
	/// Pickpocket.
	/// </summary>
	private bool EquipWeapon(UIWeaponId id)
	{
		bool equippedItem = false;
		if (_activeInventory != null)
		{
			equippedItem = _activeInventory.EquipItemByID(GetItemDatabaseID(id));
		}
		return equippedItem;
	}
	
	/// <summary>
	/// The equipped weapon never gets a slot. Taser2 is listed only while its quantity is above 0,
	/// and Taser only while Taser2's quantity is below 1, so at most one taser slot appears.
	/// Holding both lists Taser2, unless Taser2 is the one equipped.
	/// </summary>
	private bool IsSupposedToShowWeaponSlot(UIWeaponId uiWeaponId)
	{
		if (_equippedUIWeaponId != uiWeaponId)
		{
			if (uiWeaponId == UIWeaponId.Taser2) //So we don't show both taser buttons.
			{
				return (GetAmmoQuantity(uiWeaponId) > 0);
			}
			else if (uiWeaponId == UIWeaponId.Taser) //So we don't show both taser buttons.
			{
				return (GetAmmoQuantity(UIWeaponId.Taser2) < 1);
			}
			else
			{
				return true;
			}
		}
		return false;
	}

    /// <summary>
    /// Pickpocket and any unlisted value map to an empty id, which GetAmmoQuantity treats as no
    /// item.
    /// </summary>
    private string GetItemDatabaseID(UIWeaponId uiWeaponId)
    {
        if (uiWeaponId == UIWeaponId.Spray)
            return "PepperSpray";
        else if (uiWeaponId == UIWeaponId.Taser)
            return "Taser_a_01";
        else if (uiWeaponId == UIWeaponId.Taser2)
            return "Taser_a_02";
        else if (uiWeaponId == UIWeaponId.SleepMine)
            return "SleepMine";
        else if (uiWeaponId == UIWeaponId.Pickpocket)
            return string.Empty;
        else
            return string.Empty;
    }
	
	/// <summary>
	/// Names come from the localization manager; unlisted values fall back to the literal Invalid.
	/// </summary>
	private string GetWeaponDisplayName(UIWeaponId uiWeaponId)
	{
		switch (uiWeaponId)
		{
		case UIWeaponId.Pickpocket:
			return HardcodedLocalizedTextManager.getLocalizedString("UINetworkWeaponsButton65316396");
		case UIWeaponId.Spray:
			return HardcodedLocalizedTextManager.getLocalizedString("UINetworkWeaponsButton10214902");
		case UIWeaponId.Taser2:
			return HardcodedLocalizedTextManager.getLocalizedString("WeaponSelectButton64008720");
		case UIWeaponId.Taser:
			return HardcodedLocalizedTextManager.getLocalizedString("UINetworkWeaponsButton97517560");
		case UIWeaponId.SleepMine:
			return HardcodedLocalizedTextManager.getLocalizedString("WeaponSelectButton8667029");
		default:
			return "Invalid";
		}
	}
	
	private IEnumerator RefreshUIAfterDelay()
    {
        yield return null;
        RefreshUI();
    }
}
