/*
 * Drives one inventory slot. SetItem or SetPassportTile fills the slot, SetTileVisualState decides
 * whether clicks count, and OnClick routes the item to one of several paths: the passport,
 * consumption, a boombox or DNA decoder, or an image view with voice-over. Every tile shares the
 * store-link button and preview texture held by UIInventory. A tile's voice-over lives in
 * _cuePlayer and stops when the tile plays another line, is disabled, or its image subwindow
 * closes.
 */
using UnityEngine;

// Represents a UI tile for an inventory item.
public class UIItemTile : MonoBehaviour
{
   /// <summary>
   /// Thumbnail holder; SetItem and SetPassportTile look for a UITexture on it, and
   /// SetTileVisualState toggles it together with _label.
   /// </summary>
   [SerializeField] Transform _item;
   [SerializeField] Transform _label;
   /// <summary>
   /// Marker shown while UINetworkNotifyList reports a pending notification for the item.
   /// </summary>
   [SerializeField] Transform _notify;

   private AudioCuePlayer _cuePlayer;
   /// <summary>
   /// Click gate: OnClick does nothing until SetTileVisualState(true) has run, and a used-up
   /// consumable sets it back to false.
   /// </summary>
   private bool _active;
   /// <summary>
   /// Null for an empty slot or the passport tile; SetItem assigns it last, after the visuals are
   /// updated.
   /// </summary>
   private BaseItemInstance _itemInstance;
   private bool _isPassportTile;
   private string _cartridgeURL;
   UITexture _selectedItemTexture;

   UIGooglePlayButton _googleClickButton;

   private const string AMAZON_APP_STORE_SPRITE = "AmazonAppStoreIcon";
   private const string AMAZON_KINDLE_STORE_SPRITE = "KindleStoreIcon";
   private const string GOOGLE_PLAY_STORE_SPRITE = "GooglePlayStoreIcon";
   void Awake()
   {
      _isPassportTile = false;
   }

   void Start()
   {
      // Is this a device we cant see google buttons
      bool isAndroid = PlatformVersioningSystem.BuildPlatformUtil.IsMobilePlatform()
          || PlatformVersioningSystem.BuildPlatformUtil.IsAndroidBasedPlatform();
      // The link button and the preview texture come from UIInventory and are shared by every
      // tile; the button sprite shows only on mobile or Android-based builds.
      _googleClickButton = UIInventory.Instance.InventoryList.GoogleClickButton;
      _googleClickButton.GetComponent<UISprite>().enabled = isAndroid;
      _selectedItemTexture = UIInventory.Instance.SelectedItemTexture;
   }

   private void OnDisable()
   {
      // Stops this tile's voice-over once the tile is hidden.
      StopDialog();
   }

   void OnClick()
   {
      if (!_active)
      {
         return;
      }

      // The passport tile has no item instance; clicking it opens the passport and silences the
      // camera voice instead of running the item paths below.
      if (_isPassportTile && _itemInstance == null)
      {
         UIInventory.Instance.ShowPassport(true, false);
         Voice cameraVoice = BioCamManager.Instance.CameraVoice;
         if (cameraVoice != null)
         {
            cameraVoice.StopDialog(true);
         }
         return;
      }

      if (_itemInstance == null)
      {
         return;
      }

      // Ownerless items pass; items owned by an actor other than the player are ignored.
      if (_itemInstance.Owner != null && !_itemInstance.Owner.IsPlayer())
      {
         return;
      }

      UINetwork.Instance.PlaySoundEffect("UI_TileSelect");

      // The shared button is retargeted on every click: a cartridge product ID is tried first,
      // then a book product ID, and the button hides when neither lookup succeeds.
      if (_googleClickButton != null)
      {
         if (GooglePlayLinkMaker.TryGetGameCartridgeProductID(_itemInstance.BaseItem.ID, out _cartridgeURL))
         {
            _googleClickButton.gameObject.SetActive(true);
            _googleClickButton.url = _cartridgeURL;
            _googleClickButton.SetGoogleSprite(GOOGLE_PLAY_STORE_SPRITE);
         }
         else if (GooglePlayLinkMaker.TryGetBookProductID(_itemInstance.BaseItem.ID, out _cartridgeURL))
         {
            _googleClickButton.gameObject.SetActive(true);
            _googleClickButton.url = _cartridgeURL;
            _googleClickButton.SetGoogleSprite(GOOGLE_PLAY_STORE_SPRITE);
         }
         else
         {
            _googleClickButton.gameObject.SetActive(false);
         }
      }

      ConsumableItem consumable = _itemInstance as ConsumableItem;
      // A UI-consumable never reaches the collectible or display paths, even when CanConsume
      // refuses; then the click only played the sound and updated the link button.
      if (consumable != null && consumable.IsConsumableThroughUI)
      {
         if (consumable.CanConsume())
         {
            consumable.Consume();

            // If Quantity is 2 after Consume the label becomes x2; at 0 the tile is hidden and
            // stops taking clicks.
            if (consumable.Quantity > 0)
            {
               // either update quantity label
               UpdateTileLabel(_itemInstance);
            }
            else
            {
               // or hide (and disable) the item
               SetTileVisualState(false);
            }

            // And close the inventory after consuming
            if (UIInventory.Instance != null)
            {
               UIInventory.Instance.Close();
            }
         }
         return;
      }

      CollectibleItem collectable = _itemInstance as CollectibleItem;
      if (collectable != null && collectable.CollectibleType == CollectibleItem.ECollectibleType.AudioTape)
      {
         HandleAudioTapeSelected(collectable);
      }
      else if (collectable != null && collectable.CollectibleType == CollectibleItem.ECollectibleType.PetriDish)
      {
         HandlePetriDishSelected(collectable);
      }
      else
      {
         // With the shared preview texture the item is shown inside the inventory; without it a
         // standalone image subwindow is spawned, and closing it stops the voice-over.
         if (_selectedItemTexture != null)
         {
            DisplaySelectedTexture();
            PlayDialog(_itemInstance);
            UIInventory.Instance.ShowPassport(false,false);
         }
         else
         {
            if (WorldProperties.Instance.UIImageSubwindow != null)
            {
               GameObject obj = (GameObject)Object.Instantiate(WorldProperties.Instance.UIImageSubwindow);
               UINetworkSubwindowRoot rootScript = obj.GetComponent<UINetworkSubwindowRoot>();
               if (rootScript != null)
               {
                  rootScript.OnSubwindowCloseDelegate += new UINetworkSubwindowRoot.OnSubwindowCloseEventHandler(OnSubwindowClose);
                  rootScript.ImageTexture.mainTexture = (Texture)Resources.Load("UI/" + _itemInstance.BaseItem.Image, typeof(Texture));
                  if (rootScript.LabelTitle != null)
                  {
                     rootScript.LabelTitle.text = _itemInstance.BaseItem.DisplayName;
                  }
                  if (rootScript.LabelDescription != null)
                  {
                     string lineFixedTextBlurb = DialogEngine.InsertAutomaticLineBreaks(_itemInstance.BaseItem.Description, 0, 46, 3);
                     rootScript.LabelDescription.text = lineFixedTextBlurb;
                  }
               }
               UINetworkBar.Instance.ParentToUI(obj.transform);
               PlayDialog(_itemInstance);
            }
         }

         // Only this generic path clears the notification; tapes never clear it here, and petri
         // dishes do so in HandlePetriDishSelected.
         DeactivateAndClearNotify();
      }
   }

   public void SetTileVisualState(bool active)
   {
      if (_item != null)
      {
         _item.gameObject.SetActive(active);
      }
      if (_label != null)
      {
         _label.gameObject.SetActive(active);
      }
      _active = active;
   }

   public void DeactivateNotify()
   {
      if (_notify != null)
      {
         _notify.gameObject.SetActive(false);
      }
   }

   void DeactivateAndClearNotify()
   {
      // Expects _notify and _itemInstance to be set; clears only while the marker is visible, so
      // repeat clicks do nothing more.
      if (_notify.gameObject.activeSelf)
      {
         DeactivateNotify();

         UINetworkNotifyList.ClearNotificationForItem(_itemInstance.BaseItem.ID);
      }
   }

   /// <summary>
   /// A thumbnail shows only for a non-null item with Quantity above 0, loaded from
   /// UI/Inventory/Thumbnails/thumbnail_ plus Image (Image key gives thumbnail_key); empty Image
   /// clears the texture, and null or zero quantity hides it.
   /// </summary>
   public void SetItem(BaseItemInstance itemInstance)
   {
      if (_item != null)
      {
         UITexture itemTexture = _item.GetComponent<UITexture>();
         if (itemTexture != null)
         {
            if (itemInstance != null && itemInstance.Quantity > 0)
            {
               if (!_item.gameObject.activeSelf)
               {
                  _item.gameObject.SetActive(true);
               }
               if (!string.IsNullOrEmpty(itemInstance.BaseItem.Image))
               {
                  itemTexture.mainTexture = (Texture)Resources.Load("UI/Inventory/Thumbnails/thumbnail_" + itemInstance.BaseItem.Image, typeof(Texture));
               }
               else
               {
                  itemTexture.mainTexture = null;
               }
            }
            else
            {
               if (_item.gameObject.activeSelf)
               {
                  _item.gameObject.SetActive(false);
               }
            }

            _isPassportTile = false;
         }
      }

      UpdateTileLabel(itemInstance);

      if (_notify != null)
      {
         bool activateNotify = (itemInstance != null) && UINetworkNotifyList.IsNotificationNeededForItem(itemInstance.BaseItem.ID);
         _notify.gameObject.SetActive(activateNotify);
      }

      _itemInstance = itemInstance;
   }

   /// <summary>
   /// Makes the slot the passport entry: passport thumbnail, no item, hidden label; _item and
   /// _label must be assigned, and the click gate is left unchanged.
   /// </summary>
   public void SetPassportTile()
   {
      UITexture itemTexture = _item.GetComponent<UITexture>();
      if (itemTexture != null)
      {
         itemTexture.mainTexture = (Texture)Resources.Load("UI/Inventory/Thumbnails/thumbnail_passport", typeof(Texture));
      }

      _isPassportTile = true;
      _itemInstance = null;

      if (!_item.gameObject.activeSelf)
      {
         _item.gameObject.SetActive(true);
      }

      _label.gameObject.SetActive(false);
   }

   void UpdateTileLabel(BaseItemInstance itemInstance)
   {
      if (_label != null)
      {
         UILabel labelText = _label.GetComponent<UILabel>();
         if (labelText != null)
         {
            // A null item takes the else branch since the as cast yields null; a consumable with
            // Quantity 5 shows x5.
            ConsumableItem consumable = itemInstance as ConsumableItem;
            if (consumable != null)
            {
               if (!labelText.gameObject.activeSelf)
               {
                  labelText.gameObject.SetActive(true);
               }
               labelText.text = "x" + itemInstance.Quantity;
            }
            else
            {
               labelText.text = string.Empty;
               if (labelText.gameObject.activeSelf)
               {
                  labelText.gameObject.SetActive(false);
               }
            }
         }
      }
   }

   void HandleAudioTapeSelected(CollectibleItem collectable)
   {
      // With a boombox available, the tape is passed via Boombox.LastClickedTape, any running tape
      // stops, and the player uses the boombox and returns to gameplay.
      Boombox boombox = ItemBasedInteractableGeneric<Boombox>.GetAvailableInteractable();
      if (boombox != null)
      {
         Boombox.LastClickedTape = collectable;

         if (AudioTapePlayerHelper.TapeActive)
         {
            AudioTapePlayerHelper.StopTape(false);
         }

         // interact 
         InteractAndReturnToGame(boombox.gameObject);
      }
      else
      {
         // display in inventory
         DisplaySelectedTexture();
         BaseItem item = ItemDatabase.Instance.GetBaseItem("Walkman");
         // Without a boombox the tape plays only if the player owns the Walkman item; otherwise a
         // fixed line plays unless Cooper_AFK has fired.
         if (item != null  && GlobalSingletonWrapper<ProgressionMgr>.Instance.PlayerInventory.HasItem(item))
         {
            StopDialog();
            Voice cameraVoice = BioCamManager.Instance.CameraVoice;
            if (cameraVoice != null)
            {
               cameraVoice.StopDialog(true);
            }
            AudioTapePlayerHelper.PlayTape(collectable);
         }
         else
         {
            if (!GlobalSingletonWrapper<ProgressionMgr>.Instance.HasEventIDTriggered("Cooper_AFK"))
            {
               PlayDialog("Cooper_CH1_Inventory", "VO_Cooper_CH1_Contraband_ZagerTape");
            }
         }
      }
   }

   void HandlePetriDishSelected(CollectibleItem collectible)
   {
      // IDs ending in _Decoded are only viewed; others go to an available DNA decoder the way
      // tapes go to a boombox.
      if (collectible.BaseItem.ID.EndsWith("_Decoded"))
      {
         // display in inventory
         DisplaySelectedTexture();
         PlayDialog(collectible);

         // And finally clear any potential notifies, as the petri dish has now been seen
         DeactivateAndClearNotify();
      }
      else
      {
         DNADecoder decoder = ItemBasedInteractableGeneric<DNADecoder>.GetAvailableInteractable();
         if (decoder != null)
         {
            DNADecoder.LastClickedPetriDish = collectible;

            // interact 
            InteractAndReturnToGame(decoder.gameObject);
         }
         else
         {
            // display in inventory
            DisplaySelectedTexture();
            PlayDialog(collectible);
         }
      }
   }

   void InteractAndReturnToGame(GameObject go)
   {
      Actor player = Actor.GetPlayer();
      if (player != null)
      {
         player.UseObject(go);
         // Without NetworkMode the object is used but the inventory stays open; with no player
         // nothing happens.
         if (NetworkMode.Instance != null)
         {
            UIInventory.Instance.Close();
            NetworkMode.Instance.SwitchToMode(NetworkMode.UserControlState.Gameplay);
         }
      }
   }

   void StopDialog()
   {
      AudioCuePlayer.StopAndRelease(ref _cuePlayer);
   }

   /// <summary>
   /// Skipped only when Cooper_AFK has fired and the item's sheet is a Cooper sheet.
   /// </summary>
   void PlayDialog(BaseItemInstance item)
   {
      if (!GlobalSingletonWrapper<ProgressionMgr>.Instance.HasEventIDTriggered("Cooper_AFK") ||
         !DialogCueSheetNames.IsCooperDialog(item.BaseItem.InventoryDialogSheet))
      {
         PlayDialog(item.BaseItem.InventoryDialogSheet, item.BaseItem.InventoryDialogCue);
      }
   }

   void PlayDialog(string dialogCueSheet, string dialogCue)
   {
      // An empty cue plays nothing and leaves any current voice-over running.
      if (!string.IsNullOrEmpty(dialogCue))
      {
         // The previous line and any tape stop before the sheet is requested; the line plays
         // through the camera voice if present, and the request is released after Hold.
         StopDialog();

         StopAudioTape();

         DialogManager.RequestCueSheet(dialogCueSheet);

         Voice cameraVoice = BioCamManager.Instance.CameraVoice;
         if (cameraVoice != null)
         {
            // play the VO with some special settings for UI
            _cuePlayer = cameraVoice.PlayDialog(dialogCueSheet, dialogCue, true);
         }
         else
         {
            // play the VO with some special settings for UI
            _cuePlayer = DialogManager.PlayDialog(dialogCueSheet, dialogCue, Vector3.zero, AudioCuePlayer.PlaySpeedMatch.AlwaysContinue, DialogEngine.SubtitleDisplayOption.Standard, null);
         }

         if (_cuePlayer != null)
         {
            _cuePlayer.Hold();
         }

         DialogManager.ReleaseCueSheet(dialogCueSheet);
      }
   }

   void OnSubwindowClose()
   {
      StopDialog();
   }

   static void StopAudioTape()
   {
      AudioTapePlayerHelper.StopTape(false);
   }

   /// <summary>
   /// Loads the full image from UI/ plus Image, not the thumbnail; needs _itemInstance set.
   /// </summary>
   void DisplaySelectedTexture()
   {
      if (_selectedItemTexture != null)
      {
         _selectedItemTexture.mainTexture = (Texture)Resources.Load("UI/" + _itemInstance.BaseItem.Image, typeof(Texture));
         _selectedItemTexture.gameObject.SetActive(true);
      }
   }
}
