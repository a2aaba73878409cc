/*
 * Shows one icon for each tool or contraband kind a guard's inventory holds. SetItems checks nine
 * kinds, some by item name and some by item filter. It then switches each sprite on or off and
 * lays the grid out again. Every sprite field and the grid must be assigned, because each is used
 * without a null check.
 */
using UnityEngine;

public class UIGuardItemsTab : MonoBehaviour {

	[SerializeField]
	private UIGrid _itemGrid = null;
	[SerializeField]
	private UISprite _screwdriver = null;
	[SerializeField]
	private UISprite _zagerTape = null;
	[SerializeField]
	private UISprite _gameCartridge = null;
	[SerializeField]
	private UISprite _pZero = null;
	[SerializeField]
	private UISprite _sleepMine = null;
	[SerializeField]
	private UISprite _taser = null;
	[SerializeField]
	private UISprite _bannedBook = null;	
	[SerializeField]
	private UISprite _battery = null;
	[SerializeField]
	private UISprite _keyCard = null;
	
	public void SetItems(MasterInventory guardInventory)
	{
		bool hasScrewdriver = guardInventory.HasItem("ScrewDriver");
		// This overload's bool result is used as a yes/no check for whether the filter finds
		// anything.
		bool hasZagerTape = guardInventory.GetFilteredItems(CommonItemFilters.GetZagerTapeItems);
		bool hasGameCartridge = guardInventory.GetFilteredItems(CommonItemFilters.GetBannedGameItems);
		bool hasPepperSpray = guardInventory.HasItem("PepperSpray");
		bool hasSleepMine = guardInventory.HasItem("SleepMine");
		bool hasTaser = guardInventory.HasItem("Taser_a_01");
		bool hasBannedBook = guardInventory.GetFilteredItems(CommonItemFilters.GetBannedBookItems);
		bool hasBattery = guardInventory.HasItem("CellphoneBatteryS");
		bool hasKeyCard = guardInventory.HasItem("CH3_SupervisorKey");
		
		_screwdriver.gameObject.SetActive(hasScrewdriver);
		_zagerTape.gameObject.SetActive(hasZagerTape);
		_gameCartridge.gameObject.SetActive(hasGameCartridge);
		_pZero.gameObject.SetActive(hasPepperSpray);
		_sleepMine.gameObject.SetActive(hasSleepMine);
		_taser.gameObject.SetActive(hasTaser);
		_bannedBook.gameObject.SetActive(hasBannedBook);
		_battery.gameObject.SetActive(hasBattery);
		_keyCard.gameObject.SetActive(hasKeyCard);
		// Cell width follows the screwdriver sprite width even when that icon is hidden: a width
		// of 100 gives cells of 85, so icons overlap slightly.
		_itemGrid.cellWidth = Mathf.RoundToInt(_screwdriver.width * .85f);
		// Lays the children out again now that their active states have changed.
		_itemGrid.Reposition();
	}
}
