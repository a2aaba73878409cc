/*
 * Shows or hides a close control by gamepad mode, following the options singleton: Awake
 * subscribes and applies the current mode at once, and OnDestroy unsubscribes.
 */
using UnityEngine;

public class UIGamepadEnhance : MonoBehaviour {

   [SerializeField] bool replaceTextWithClose;

   [SerializeField] UILabel closeLabel;
   [SerializeField] UISprite closeButtonSprite;

   void Awake() {
      InGameOptions.Instance.OnGamepadModeChanged += OnGamepadModeChange;
      OnGamepadModeChange( InGameOptions.Instance.GamepadMode );
   }

   void OnGamepadModeChange( bool gamepadMode ) {
      if ( closeButtonSprite ) {
         closeButtonSprite.enabled = !gamepadMode;
      }
      if ( closeLabel ) {
         closeLabel.enabled = gamepadMode;
         if ( replaceTextWithClose ) {
            closeLabel.text = HardcodedLocalizedTextManager.getLocalizedString( "UIMainMenuPopupDependeciesNotDownloaded71469720" );
         }
      }
      // Deactivating does not unsubscribe the handler, so a later switch back to gamepad mode
      // reactivates this object.
      gameObject.SetActive( gamepadMode );
   }

   void OnDestroy() {
      InGameOptions.Instance.OnGamepadModeChanged -= OnGamepadModeChange;
   }

}
