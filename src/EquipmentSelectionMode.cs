/*
 * Groups equipment item IDs into ordered slots. Slots are equipped by 1-based number and cycled in
 * either direction, skipping slots that cannot be cycled or whose items fail to equip. The mode
 * switches NetworkMode into and out of the ItemSelection control state, and it remembers whether
 * it was entered from Gameplay so it can return there.
 */
using UnityEngine;

public class EquipmentSelectionMode {

	public class WeaponSlot {
		public readonly string[] Weapons;
		public readonly bool CanCycle;
		public WeaponSlot(bool canCycleTo, params string[] weapons) : this(weapons) {
			this.CanCycle = canCycleTo;
		}
		/// <summary>
		/// Slots built without a flag can be cycled.
		/// </summary>
		public WeaponSlot(params string[] weapons) { this.Weapons = weapons; this.CanCycle = true; }
	}

	private static readonly bool RETURN_TO_PREVIOUS_AS_DEFAULT = false;

	/// <summary>
	/// Slot index 0 holds the empty ID, so GetSlotForItem maps no item to it.
	/// </summary>
	private static readonly WeaponSlot[] WEAPON_SLOTS = new WeaponSlot[] {	// in order of priority of per-slot selection
		new WeaponSlot(true, string.Empty),	// use neutral stance
		new WeaponSlot(true, "PepperSpray"),
		new WeaponSlot(true, "Taser_a_02", "Taser_a_01"),	// use stun stick
		new WeaponSlot(true, "SleepMine"),	// use sleep mine bag
		new WeaponSlot(false, "EP4Phone")
	};

	private static bool _enteredFromGameplay;

	public static bool TryEquip(MasterInventory inv, int slot) {
		// slot is 1-based, and the IDs are tried in order until one equips. Slot 3 tries
		// "Taser_a_02" first and falls back to "Taser_a_01".
		for (int i = 0; i < EquipmentSelectionMode.WEAPON_SLOTS[slot-1].Weapons.Length; ++i) {
			if (inv.EquipItemByID(EquipmentSelectionMode.WEAPON_SLOTS[slot - 1].Weapons[i])) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Returns a 0-based index: 0 for a null or empty item, matching the neutral slot, and -1 for
	/// an unknown item.
	/// </summary>
	public static int GetSlotForItem(string item) {
		if (string.IsNullOrEmpty(item)) {
			return 0;
		}
		for (int i = 0; i < EquipmentSelectionMode.WEAPON_SLOTS.Length; ++i) {
			for (int j = 0; j < EquipmentSelectionMode.WEAPON_SLOTS[i].Weapons.Length; ++j) {
				if (EquipmentSelectionMode.WEAPON_SLOTS[i].Weapons[j] == item) {
					return i;
				}
			}
		}
		return -1;
	}

	public static bool CycleEquipment(MasterInventory inv, string curId, int dir) {
		if (dir == 0) {
			throw new System.ArgumentException("Direction must be nonzero.");
		}
		// Only the sign matters, so a dir of 3 still moves one slot.
		dir = Mathf.Clamp(dir, -1, 1);
		int curSlot = EquipmentSelectionMode.GetSlotForItem(curId);
		if (curSlot < 0) {
			curSlot = EquipmentSelectionMode.WEAPON_SLOTS.Length - 1;	// pick up from end
		}
		int i = curSlot;
		// From a slot that cannot be cycled, nothing changes and the method returns false.
		if (EquipmentSelectionMode.WEAPON_SLOTS[curSlot].CanCycle) {
			// Example: from "PepperSpray" (slot 1) with dir +1, the loop tries slot 2, then 3,
			// skips 4 and wraps to 0. It stops on the first slot that equips, or returns false
			// once it is back at slot 1.
			do {
				i += dir;
				if (i >= EquipmentSelectionMode.WEAPON_SLOTS.Length) {
					i = 0;
				} else if (i < 0) {
					i = EquipmentSelectionMode.WEAPON_SLOTS.Length - 1;
				}
			} while (i != curSlot && (!EquipmentSelectionMode.WEAPON_SLOTS[i].CanCycle || !TryEquip(inv, i+1)));
		}
		return i != curSlot;
	}

	public static void TryEnter() {
		if (NetworkMode.Instance != null) {
			if (NetworkMode.Instance.ControlState == NetworkMode.UserControlState.Gameplay || NetworkMode.Instance.ControlState == NetworkMode.UserControlState.Network) {
                // Entry is allowed only while NetworkMode is idle and an input receiver is active.
                if (NetworkMode.Instance.state == NetworkMode.State.IDLE && AbcController.IsThereActiveInputReceiver()) {
                    _enteredFromGameplay = (NetworkMode.Instance.ControlState == NetworkMode.UserControlState.Gameplay);
                    NetworkMode.Instance.SwitchToMode(NetworkMode.UserControlState.ItemSelection);
                }
			} else if (NetworkMode.Instance.ControlState == NetworkMode.UserControlState.Map) {
				// From the map, the map manager is asked to exit straight into item selection.
				WorldMapManager.Instance.TryExitMapMode(NetworkMode.UserControlState.ItemSelection);
			}
		}
	}

	public static void TryExit() {
		EquipmentSelectionMode.TryExit(EquipmentSelectionMode.RETURN_TO_PREVIOUS_AS_DEFAULT);
	}

	public static void TryExit(bool toPrevious) {
		// With toPrevious false, the default, the exit always goes to Gameplay.
		NetworkMode.UserControlState nextState =
				toPrevious
			?		(EquipmentSelectionMode._enteredFromGameplay ? 
						NetworkMode.UserControlState.Gameplay : NetworkMode.UserControlState.Network)
			:		NetworkMode.UserControlState.Gameplay;

		TryExit (nextState);
	}
	
	public static void TryExit(NetworkMode.UserControlState toState) {
		// Does nothing unless item selection is the current state.
		if ((NetworkMode.Instance != null) && (NetworkMode.Instance.ControlState == NetworkMode.UserControlState.ItemSelection)) {
            NetworkMode.Instance.SwitchToMode(toState);
		}
	}
}
