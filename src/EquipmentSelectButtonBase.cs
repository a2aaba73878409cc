/*
 * Subscribes in Start to NetworkMode control-state changes and reacts to each one. The button and
 * its slots are clickable in the item selection, gameplay and network states. The slots show or
 * hide, with an open or close sound, when item selection is entered or left. A click on the button
 * toggles EquipmentSelectionMode, and a slot click goes to the subclass's HandleOnSlotClick.
 * Subclasses supply the audio cue names, slot display and slot handling, and build their slots
 * with InstantiateButtonSlots. Overrides of Start and OnDestroy need to call the base versions so
 * the subscription is added and removed in pairs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of the HUD button that picks the player's equipment. A click enters item selection; while
/// in it the button's slots show, one per choice, and a choice made hides them and returns to the
/// game after a short delay.
/// </summary>
public abstract class EquipmentSelectButtonBase : MonoBehaviour
{
    [SerializeField]
    private UINetworkButtonSlot _buttonSlotPrefab = null;
    [SerializeField]
    private float _hideSlotsDelay = 0.3f;
    [SerializeField]
    protected UISprite _buttonSprite;
    [SerializeField]
    protected UILabel _buttonNameLabel;
    [SerializeField]
    protected UISprite _ammoSprite;
    [SerializeField]
    protected UISprite _ammoBorder;

    /// <summary>
    /// Looked up once in Start; it is null if no player existed at that point.
    /// </summary>
    protected MasterInventory _activeInventory;
    protected List<UINetworkButtonSlot> _uiButtonSlots;
    protected bool _showingSlots;
    /// <summary>
    /// Set when a delayed hide starts; the coroutine exits selection only if the flag is still set
    /// when the delay ends, so clearing it cancels the hide.
    /// </summary>
    protected bool _hideSlotsRequested;

    protected virtual void Start()
    {
        Actor player = Actor.GetPlayer();
        _activeInventory = player != null ? player.GetInventory() : null;

        // The event is static, so OnDestroy must remove this handler to keep it from calling into
        // a destroyed button.
        NetworkMode.OnChangeControlState += HandleControlStateChange;
    }

    protected virtual void OnDestroy()
    {
        NetworkMode.OnChangeControlState -= HandleControlStateChange;
    }

    protected abstract string GetOpenAudioCue();

    protected abstract string GetCloseAudioCue();

    protected abstract void ShowButtonSlots(bool show);

    /// <summary>
    /// Returns whether the click was handled.
    /// </summary>
    protected abstract bool HandleOnSlotClick(int slotID);

    /// <summary>
    /// Makes the button and its slots clickable or not.
    /// </summary>
    protected virtual void SetButtonStates(bool state)
    {
        // The button's own collider is toggled as well, so clicks on the button itself are blocked
        // outside the allowed states.
        Collider buttonCollider = GetComponent<Collider>();
        if (buttonCollider != null)
        {
            buttonCollider.enabled = state;
        }

        if (_uiButtonSlots != null)
        {
            for (int i = 0; i < _uiButtonSlots.Count; ++i)
            {
                Collider slotCollider = _uiButtonSlots[i].GetComponent<Collider>();
                if (slotCollider != null)
                {
                    slotCollider.enabled = state;
                }
            }
        }
    }

    /// <summary>
    /// One slot per name under this button, hidden, each reporting its index when clicked.
    /// </summary>
    protected void InstantiateButtonSlots(int count, string[] names)
    {
        _uiButtonSlots = new List<UINetworkButtonSlot>(count);
        for (int i = 0; i < count; ++i)
        {
            // Slots are created as children of this button and start hidden; a names array shorter
            // than count throws.
            UINetworkButtonSlot slot = NGUITools.AddChild(gameObject, _buttonSlotPrefab.gameObject).GetComponent<UINetworkButtonSlot>();
            slot.name = names[i];
            slot.ButtonID = i;
            // Each slot click reaches the subclass handler with that slot's index as its ID.
            slot.OnSlotClick += HandleOnSlotClick;
            slot.gameObject.SetActive(false);
            _uiButtonSlots.Add(slot);
        }
    }

    protected void HideButtonSlotsAfterDelay()
    {
        _hideSlotsRequested = true;
        StartCoroutine(HideButtonSlotsCoroutine());
    }

    private IEnumerator HideButtonSlotsCoroutine()
    {
        // The delay is counted by RealTimeCoroutineWaiter, which is polled once per frame until
        // Iterate returns false.
        RealTimeCoroutineWaiter timer = new RealTimeCoroutineWaiter();
        timer.StartTimer(_hideSlotsDelay);
        while (timer.Iterate())
        {
            yield return null;
        }

        if (_hideSlotsRequested)
        {
            EquipmentSelectionMode.TryExit(true);
        }
    }

    private void OnClick()
    {
        // A click while selection is active leaves it; a click in any other state tries to enter
        // it.
        if (NetworkMode.Instance != null && NetworkMode.Instance.ControlState == NetworkMode.UserControlState.ItemSelection)
        {
            EquipmentSelectionMode.TryExit(true);
        }
        else
        {
            EquipmentSelectionMode.TryEnter();
        }
    }

    private void HandleControlStateChange(NetworkMode.UserControlState controlState)
    {
        bool selecting = controlState == NetworkMode.UserControlState.ItemSelection;
        // Any other control state disables clicks on the button and its slots.
        SetButtonStates(selecting || controlState == NetworkMode.UserControlState.Gameplay || controlState == NetworkMode.UserControlState.Network);
        // Example: going from Gameplay to ItemSelection with _showingSlots false plays the open
        // cue and shows the slots, while going from Gameplay to Network changes only clickability.
        if (selecting != _showingSlots)
        {
            if (UINetwork.Instance != null)
            {
                UINetwork.Instance.PlaySoundEffect(selecting ? GetOpenAudioCue() : GetCloseAudioCue());
            }
            ShowButtonSlots(selecting);
        }
    }
}
