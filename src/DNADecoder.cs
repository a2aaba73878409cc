/*
 * An interactable that, on a successful interaction with a previously clicked petri dish, opens a
 * petri dish UI loaded from Resources and replaces the dish in the player's inventory with its
 * decoded version. While the UI is open, the network mode is paused in its menu state and the
 * network bar is hidden. Closing the UI, or destroying the decoder that opened it, restores both.
 * LastClickedPetriDish is static, set by other code, and cleared after each success. On failure,
 * the player either gets the encoded-dish inventory menu or a line of dialog, depending on which
 * dishes they hold.
 */
using UnityEngine;

public class DNADecoder : ItemBasedInteractableGeneric<DNADecoder> {

    public const string DECODED_SUFFIX = "_Decoded";
    private const string DECODE_UI_PATH = "Prefabs/UI/UIPetriDish";

    /// <summary>
    /// The UI instance is static, so it is shared by all decoders and at most one is spawned at a
    /// time; _spawnedUI marks the decoder that created it.
    /// </summary>
    private static PetriDishUI _uiInstance;

    private bool _spawnedUI;

	public static CollectibleItem LastClickedPetriDish { get; set; }

    protected override void OnDestroy() {
        // Only the decoder that spawned the UI restores game state, so destroying any other
        // decoder neither unpauses nor tears down a UI it did not open.
        if (_spawnedUI) {
            RestoreGameState();

            DestroyUIInstance();
        }

        base.OnDestroy();
    }

    protected override bool ItemWasSelected() {
        return LastClickedPetriDish != null;
    }

    protected override void OnInteractSuccess(Actor contextOwner) {
        // The UI opens before decoding, and the dish is cleared afterwards, so the next
        // interaction needs a new click.
        LaunchDecodeUI();

		DecodePetriDish(LastClickedPetriDish);

		LastClickedPetriDish = null;
    }

    protected override void OnInteractFailure(Actor contextOwner) {
		//If they have an encoded dish to decode...
		if ( contextOwner.HasAnyItems(CommonItemFilters.GetEncodedPetriDishItems) ) {
			contextOwner.OpenInventoryEncodedPetriDishMenu();
		}
		//Otherwise if they don't have any already decoded, talk like they could.
		else if ( !contextOwner.HasAnyItems(CommonItemFilters.GetDecodedPetriDishItems) ) {
			contextOwner.PlayDialog("DNAEncoder02");
		}
		else {
			contextOwner.PlayDialog("desequencerOutOfPetriDishes");
		}
    }
	
	public override void PlayWalkToDialog(Actor contextOwner) {
		if (contextOwner.HasAnyItems(CommonItemFilters.GetEncodedPetriDishItems) ) {
			contextOwner.PlayDialog("DNAEncoder01");
		}
	}

    private void LaunchDecodeUI() {
        // If a UI already exists, nothing is spawned and this decoder's _spawnedUI stays false.
        if (_uiInstance == null) {
            GameObject uiPrefab = Resources.Load<GameObject>(DECODE_UI_PATH);
            if (uiPrefab != null) {
                GameObject newCanvas = Instantiate(uiPrefab);

                _uiInstance = newCanvas.GetComponent<PetriDishUI>();
                if (_uiInstance != null) {
                    _uiInstance.OnClose += HandleCloseUI;

                    SetGameStateForUI();

                    _spawnedUI = true;
                } else {
                    // A prefab without a PetriDishUI component is discarded, and game state is
                    // left unchanged.
                    Destroy(newCanvas);
                }
            }
        }
    }

    private void HandleCloseUI() {
        RestoreGameState();

        DestroyUIInstance();
    }

    private void DestroyUIInstance() {
        if (_uiInstance != null) {
            // Unsubscribing before destroying means the closed UI holds no handler pointing back
            // at this decoder.
            _uiInstance.OnClose -= HandleCloseUI;

            Destroy(_uiInstance.gameObject);
        }

        _uiInstance = null;

        _spawnedUI = false;
    }

    private void SetGameStateForUI() {
        if (NetworkMode.Instance != null) {
            NetworkMode.Instance.Transition(NetworkMode.State.MENU);
            NetworkMode.Instance.RequestExternalPause();
        }

        if (UINetworkBar.Instance != null) {
            UINetworkBar.Instance.SetNetworkBarPanelActive(false);
        }
    }

    private void RestoreGameState() {
        if (NetworkMode.Instance != null) {
            NetworkMode.Instance.UnrequestExternalPause();

            // Returns to IDLE only if the mode is still MENU, leaving any other state set in the
            // meantime.
            if (NetworkMode.Instance.state == NetworkMode.State.MENU) {
                NetworkMode.Instance.Transition(NetworkMode.State.IDLE);
            }
        }

        if (UINetworkBar.Instance != null) {
            UINetworkBar.Instance.SetNetworkBarPanelActive(true);
        }
    }
	
    private void DecodePetriDish(CollectibleItem petriDish) {
        string decodedID = GetDecodedID(petriDish);

        if (!string.IsNullOrEmpty(decodedID)) {
            // The encoded dish is discarded first, and the decoded one is built and added only if
            // that discard succeeded.
            bool deletedEncodedDish =
                ProgressionMgr.Instance.PlayerInventory
                .DiscardItem(petriDish.BaseItem);

            BaseItemInstance decItemInst;
            if (deletedEncodedDish &&
                ItemDatabase.Instance
                .ConstructBaseItemInstance(null, decodedID, out decItemInst,
                isVisibleOnInventory: true)) {
                if (Actor.GetPlayer().AddItem(decItemInst)) {
                    // The decode is counted in episode stats only when the player actually
                    // received the decoded item.
                    ProgressionMgr.StatTracker.CurrentEpisode.OnPetriDishDecoded();
                }
            }
        }
    }

    private string GetDecodedID(CollectibleItem petriDish) {
        if (petriDish != null) {
            if (petriDish.CollectibleType == CollectibleItem.ECollectibleType.PetriDish) {
                // For example, an ID "X" gives "X_Decoded"; an ID already ending in the suffix
                // gives null, so decoded dishes are not decoded again.
                if (!petriDish.BaseItem.ID.EndsWith(DECODED_SUFFIX)) {
                    return petriDish.BaseItem.ID + DECODED_SUFFIX;
                }
            }
        }

        return null;
    }
}
