using UnityEngine;

public class SecurityScreens : MonoBehaviour {
	public static event System.Action OnBeastMenuExit;

	const int countAbilitiesPerTerminal = 6;

	const string _terminalPrefabPath = "Prefabs/UI/UITerminals";

	[SerializeField] AbilityType[] _abilities       = new AbilityType[countAbilitiesPerTerminal];
	[SerializeField] int           []_abilityCosts   = new int  [countAbilitiesPerTerminal];
	[SerializeField] int           []_abilityUnlockLevels   = new int  [countAbilitiesPerTerminal];

	float CostMultiplier {
		get {
			return (int)InGameOptions.Instance.DifficultySetting >= (int)Difficulty.Survival ? 2.0f : 1.0f;
		}
	}

	public int AbilityCount {
		get {
			return _abilities.Length;
		}
	}

	void Start() {
		ValidateProperties();
	}

	void ValidateProperties() {
#if UNITY_EDITOR
		if (Resources.Load(_terminalPrefabPath) == null) {
			Debug.LogError(string.Format("Could not verify path: {0}", _terminalPrefabPath));
		}
#endif
	}

	public void Activate(Actor activator) {
		if (activator != null && activator.IsPlayer() && TerminalsStateController.Instance == null) {
			CreateMenu(activator);
		}
	}

	public AbilityType GetAbility(int index) {
		if (index < 0 || index >= _abilities.Length) {
			return AbilityType.None;
		}

		return _abilities[index];
	}

	private void CreateMenu(Actor activator) {
		Currency seitchenr = activator.GetCurrency();

		if (seitchenr != null) {
			Resources.UnloadUnusedAssets();

			Object prefab = Resources.Load(_terminalPrefabPath);
			if (prefab != null) {
				GameObject uiTerminal = Object.Instantiate(prefab) as GameObject;

				// Attach UI Terminal to UI Network Bar canvas so transitions can be handled with ease.
				if (UINetworkBar.Instance != null) {
					UINetworkBar.Instance.ParentToUI(uiTerminal.transform);
				}

				TerminalsStateController terminalsStateController = uiTerminal.GetComponent<TerminalsStateController>();

				if(terminalsStateController != null) {
					terminalsStateController.SetDelegates(seitchenr.GetQuantitySigned, seitchenr.AdjustCurrency, NetworkMode.Instance.GetHackerLevel, TimeManager.GetRealtimeDeltaTime, OnTerminalUICreateOrDestroy);

                    if (InGameOptions.Instance.GamepadMode) {
                        terminalsStateController.OwnerSecurityScreen = this;
                    }

					MasterInventory inventory = activator.GetInventory();

					if (inventory != null) {
						ScannedItemsList itemScanListScript = uiTerminal.GetComponent<ScannedItemsList>();
						System.Collections.Generic.List<BaseItemInstance> itemInstances;

						inventory.GetFilteredItems(CommonItemFilters.GetSellableItems, out itemInstances);

						if (itemInstances != null) {
							itemScanListScript.items = new ScannedItemsList.Item[itemInstances.Count];

							for (int i = 0; i < itemInstances.Count; ++i) {
								BaseItemInstance itemInstance = itemInstances[i];
								itemScanListScript.items[i] = new ScannedItemsList.Item(itemInstance.BaseItem.DisplayName,
																						itemInstance.BaseItem.SellPrice,
																						itemInstance.Quantity,
																						itemInstance.BaseItem.SellIcon);

								inventory.DiscardItem(itemInstance.BaseItem);
							}
						}
						else {
							itemScanListScript.items = new ScannedItemsList.Item[0];
						}
					}

					TerminalsAbilityManager abilityManaer = uiTerminal.GetComponent<TerminalsAbilityManager>();

					SendAbilitySelectionData(abilityManaer);
				}
			}
		}
	}

	void SendAbilitySelectionData(TerminalsAbilityManager abilityManager) {
		TerminalsAbilityManager.Ability[] abilities = new TerminalsAbilityManager.Ability[_abilities.Length];

		for (int i = 0; i < _abilities.Length; ++i) {
			Ability abilityDef = AbilityManager.Instance.GetAbility(_abilities[i]);

			if (abilityDef != null) {
				abilities[i] = new TerminalsAbilityManager.Ability(abilityDef, i, Mathf.RoundToInt(_abilityCosts[i] * CostMultiplier), _abilityUnlockLevels[i], false);
			}
			else {
				abilities[i] = null;
			}
		}

		abilityManager.InitializeAbilitySelection(abilities);
	}

	void OnTerminalUICreateOrDestroy(GameObject terminalUI, bool created) {
		if (NetworkMode.Instance != null) {
			if(created) {
				NetworkMode.Instance.SwitchToMode(NetworkMode.UserControlState.Menu);
				NetworkMode.Instance.Transition(NetworkMode.State.MENU);

				// Hide network bar panel stuff when terminal UI comes up.
				if(UINetworkBar.Instance != null) {
					UINetworkBar.Instance.SetNetworkBarPanelActive(false);
				}

				if(terminalUI != null) {
					ScannedItemsList itemsFoundList = terminalUI.GetComponent<ScannedItemsList>();

					if(itemsFoundList != null) {
						TerminalHack hack = GetComponent<TerminalHack>();

						if(hack != null) {
							if(hack.OnFirstHackPhoneCall == null || GlobalSingletonWrapper<ProgressionMgr>.Instance.HasEventIDTriggered(hack.OnFirstHackPhoneCall.gameObject.name)) {
								itemsFoundList.StartScannedListAnimation();
							}
							else if (hack.OnFirstHackPhoneCall.CallerIsGone()) {
                                GlobalSingletonWrapper<ProgressionMgr>.Instance.SetEventIDToTriggered(hack.OnFirstHackPhoneCall.gameObject.name);
                                itemsFoundList.StartScannedListAnimation();
							}
							else {
								hack.OnFirstHackPhoneCall.OnHangUpEvent += itemsFoundList.StartScannedListAnimation;
							}
						}
					}
				}
			}
			else {
				if (NetworkMode.Instance.ControlState == NetworkMode.UserControlState.Menu) {
					// HACK - DO NOT START LISTENING TO INPUT UNLESS WE'RE STILL IN THE TERMINAL MENU!
					// THIS PROBABLY SHOULDN'T BE THIS HACKY AND SHOULD BE DONE IN A MORE SAFE AND ORDERED
					// WAY AT SOME POINT.
					if (UINetworkBar.Instance != null) {
						UINetworkBar.Instance.SetNetworkBarPanelActive(true);
					}

					NetworkMode.Instance.SwitchToMode(NetworkMode.UserControlState.Gameplay);
				}

				// Safely clean up phone call event delegates if need be.
				if (terminalUI != null) {
					ScannedItemsList itemsFoundList = terminalUI.GetComponent<ScannedItemsList>();

					if (itemsFoundList != null) {
						TerminalHack hack = GetComponent<TerminalHack>();

						if (hack != null) {
							if (hack.OnFirstHackPhoneCall != null) {
								hack.OnFirstHackPhoneCall.OnHangUpEvent -= itemsFoundList.StartScannedListAnimation;
							}
						}
					}
				}
				
				Resources.UnloadUnusedAssets();

				if (OnBeastMenuExit != null) {
					OnBeastMenuExit();
				}
			}
		}
	}
}
