using UnityEngine;

/// <summary>
/// All the logic behind instantiating inventory UIs
/// </summary>
public static class InventoryUIInstantiator
{
	/// <summary>
	/// Create a inventory UI clone, and create is UICollectManager from the inventory and xml name sent in 
	/// </summary>
	/// <param name="inventory"></param>
	/// <param name="passportXmlName"></param>
	/// <returns></returns>
	public static UIInventory InstantiateInventoryUI(MasterInventory inventory, string passportXmlName)
	{
		// Only one inventory UI exists at a time; returns null while one is open.
		if(UIInventory.Instance == null)
		{
			GameObject UIInventoryPrefab = WorldProperties.Instance.LoadUIInventory();
			GameObject clone = (GameObject)GameObject.Instantiate(UIInventoryPrefab);

			// OnCloseInventoryUI only restores IDLE while control is still in Network mode, so the
			// mode is set here.
			if(NetworkMode.Instance != null &&
			   NetworkMode.Instance.ControlState != NetworkMode.UserControlState.Network)
			{
				NetworkMode.Instance.SwitchToMode(NetworkMode.UserControlState.Network);
			}

			if(inventory != null)
			{
				UICollectManager uiCollectManager = clone.GetComponent<UICollectManager>();
				if(uiCollectManager !=  null)
				{
					uiCollectManager.Initialize(inventory);
				}
			}

			UILoadPassportXML uiLoadPassportXML = clone.GetComponent<UILoadPassportXML>();
			if(uiLoadPassportXML != null)
			{
				uiLoadPassportXML.Initialize(passportXmlName);
			}

			UIInventory uiInventory = clone.GetComponent<UIInventory>();
			if(uiInventory != null)
			{
				uiInventory.CloseInventory += OnCloseInventoryUI;

				if(inventory == null) // When there is no other inventory that's being examined, we should only the passport (sheesh)
					uiInventory.SetInventoryStyle(UIInventory.InventoryStyle.ONLY_PASSPORT);
				else if(GlobalSingletonWrapper<ProgressionMgr>.Instance != null && 
				        inventory == GlobalSingletonWrapper<ProgressionMgr>.Instance.PlayerInventory)
				{ 
					uiInventory.SetInventoryStyle(UIInventory.InventoryStyle.FULL_INVENTORY);
				}
				else // If the inventory is the guard's
					uiInventory.SetInventoryStyle(UIInventory.InventoryStyle.ONLY_PASSPORT_AND_CONTRABAND);
			}

			if (UINetworkBar.Instance != null)
			{
				// The network bar moves under the clone and stays hidden until the inventory
				// closes.
				UINetworkBar.Instance.ParentToUI(clone.transform);
				UINetworkBar.Instance.SetNetworkBarPanelActive(false);
			}

			if(NetworkMode.Instance != null)
			{
				NetworkMode.Instance.RequestDisableNetworkModeUI(true);
				NetworkMode.Instance.Transition(NetworkMode.State.MENU);
			}

			// Marks "BodyScan_" plus the passport name as triggered each time the UI opens;
			// ProgressionMgr must exist here.
			GlobalSingletonWrapper<ProgressionMgr>.Instance.SetEventIDToTriggered("BodyScan_" + passportXmlName);

			return uiInventory;
		}
		else
		{
			return null;
		}
	}

	/// <summary> 
	/// Call this function externally instead of using the OnCloseInventoryUI directly, because if you call the private version directly an error message will be called on whoever "subscribed" to CloseInventory event
	/// Because you cannot remove your own subscriptions withinn your own event. You have to do it externally.
	public static void CloseInventoryUI(GameObject inventoryUIGameObject)
	{
		// inventoryUIGameObject must not be null.
		UIInventory uiInventory = inventoryUIGameObject.GetComponent<UIInventory>();
		if(uiInventory != null)
		{
			uiInventory.Close();
		}
		else
		{
			Debug.LogError("[UIInventory] Tried to close an inventory ui that is not an inventory ui!", inventoryUIGameObject);
		}
	}

	private static void OnCloseInventoryUI(UIInventory uiInventory)
	{
		//free the object from memory
		if(uiInventory != null)
			uiInventory.CloseInventory -= OnCloseInventoryUI; // Kindly remove your own subscriptions within your own event, or else errors will be called!

		uiInventory.Destroy();
		uiInventory = null;
		// Frees assets no longer referenced once the clone is destroyed.
		Resources.UnloadUnusedAssets();


		if(UINetworkBar.Instance != null)
		{
			UINetworkBar.Instance.SetNetworkBarPanelActive(true);
		}

		// Only leaves the menu state if control is still in Network mode.
		if(NetworkMode.Instance != null &&
		   NetworkMode.Instance.ControlState == NetworkMode.UserControlState.Network &&
		   NetworkMode.Instance != null)
		{
			NetworkMode.Instance.RequestDisableNetworkModeUI(false);
			NetworkMode.Instance.Transition(NetworkMode.State.IDLE);
		}
	}
}
