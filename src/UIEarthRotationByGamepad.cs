/*
 * Lets a gamepad pick a city marker on the globe when gamepad mode is on, and disables itself
 * otherwise. Start puts every UICamera into controller mode, turns off the auto, button and swipe
 * rotation components on this object, and turns the globe to the initial marker. Update steps
 * through markers with the SelectX axis and opens the detail window on Confirm. Cancel closes the
 * window. A second Confirm on a correct marker hands off to the manager's StateGotoArea, after
 * which all input is ignored. Any iTween on this object is read as the globe still rotating.
 */
using UnityEngine;
using Rewired;

public class UIEarthRotationByGamepad : MonoBehaviour {

	private UICamera[] uiCameras;
	private UIEarthRotationAuto rotaterAuto;
	private Player hopeInput;
	private UIEarthManager manager;
	/// <summary>
	/// True while a marker's detail window is open; stick input is ignored then, and Confirm means
	/// enter the area.
	/// </summary>
	private bool isViewingCity;
	[SerializeField]
	private int initialIndex = 0;
	/// <summary>
	/// Index into locationMarks; it wraps at both ends, so stick changes always keep it in range.
	/// </summary>
	private int selectedIndex;
	/// <summary>
	/// Markers are read from these objects' UIEarthTargetMark components in this order, which sets
	/// the stick order.
	/// </summary>
	[SerializeField]
	private GameObject[] locations;
	private UIEarthTargetMark[] locationMarks;
	
	[SerializeField]
	private UILabel gamepadCloseLabel;
	[SerializeField]
	private UISprite gamepadCloseSprite;
	[SerializeField]
	private UILabel gamepadEnterLabel;
	[SerializeField]
	private UISprite gamepadEnterSprite;
	
	/// <summary>
	/// Set once the player commits to a correct city; Update returns at once from then on.
	/// </summary>
	private bool hasSelectedCity = false;
	/// <summary>
	/// Re-armed only when the stick returns inside the threshold, so holding it moves one marker,
	/// not one per frame.
	/// </summary>
	private bool canChangeIndex = true;
	/// <summary>
	/// A SelectX value exactly equal to this neither re-arms nor moves the selection.
	/// </summary>
	[SerializeField]
	private float selectionChangeThreshold = 0.4f;

	void Start () {
		if(InGameOptions.Instance.GamepadMode){
			selectedIndex = initialIndex;
			manager = FindObjectOfType<UIEarthManager>();
			uiCameras = FindObjectsOfType<UICamera>();
			for(int i=0; i<uiCameras.Length; i++) uiCameras[i].useController = true;
			locationMarks = new UIEarthTargetMark[locations.Length];
			for(int i=0; i<locations.Length; i++) locationMarks[i] = locations[i].GetComponent<UIEarthTargetMark>();
			
			UIEarthRotationAuto auto = GetComponent<UIEarthRotationAuto>();
			// Other rotation inputs are switched off so they don't fight the gamepad-driven
			// rotation.
			if(auto != null) auto.enabled = false;
			UIEarthRotationByButton buttons = GetComponent<UIEarthRotationByButton>();
			if(buttons != null) buttons.enabled = false;
			UIEarthRotationBySwipe swipe = GetComponent<UIEarthRotationBySwipe>();
			if(swipe != null) swipe.enabled = false;
			
			hopeInput = RewiredWrapper.Hope;
			// The auto-rotation component was disabled above but is still called directly by
			// RotateToSelected to turn the globe.
			rotaterAuto = GetComponent<UIEarthRotationAuto>();
			RotateToSelected();
			
			// Close prompts stay hidden until a detail window is opened.
			gamepadCloseLabel.gameObject.SetActive(false);
			gamepadCloseSprite.gameObject.SetActive(false);
		}else{
			enabled = false;
		}
	}
	
	void Update () {
		if(hasSelectedCity) return;
		
		if(!isViewingCity){
			float horizontal = hopeInput.GetAxis ("SelectX");
			//allow only one button press, gives player some time to register what's going on
			if(Mathf.Abs(horizontal) < selectionChangeThreshold) canChangeIndex = true;
			if(canChangeIndex && Mathf.Abs(horizontal) > selectionChangeThreshold){
				// The marker being left loses its hover highlight before the index moves.
				locationMarks[selectedIndex].IsMouseCurrentlyHovering = false;
				canChangeIndex = false;
				// Sign gives +1 or -1, so SelectX 0.7 moves one marker right and -0.7 one marker
				// left.
				selectedIndex += (int)Mathf.Sign(horizontal);
				if(manager != null) manager.PlayAudio("UI_GLOBE", "UI_GlobeUI_SelectController");
				// With 5 markers, stepping left from 0 lands on 4 and stepping right from 4 lands
				// on 0.
				if(selectedIndex < 0) selectedIndex = locationMarks.Length-1;
				else if(selectedIndex >= locationMarks.Length) selectedIndex = 0;
				RotateToSelected();
			}
		}
		
		if(hopeInput.GetButtonDown("Confirm")){
			if(isViewingCity){
				// Entering needs the globe stopped, the window's show animation done and the
				// marker correct; otherwise the press is ignored.
				if(!IsGlobeRotating() && !IsWaitingForUIAnimation() && locationMarks[selectedIndex].IsCorrect){
					hasSelectedCity = true;
					manager.StateGotoArea();
				}
			}else{
				isViewingCity = true;
				// AttemptToSelect runs its own checks and may do nothing; the view state and
				// prompts below change regardless.
				locationMarks[selectedIndex].AttemptToSelect();
				UIEarthTargetMarkLabel.Instance.EnableLabel(false);
				if(!IsGlobeRotating()) manager.OpenDetailWindow();
				
				gamepadCloseLabel.gameObject.SetActive(true);
				gamepadCloseSprite.gameObject.SetActive(true);
				// The enter prompt only shows for the correct marker, matching the IsCorrect check
				// above.
				if(locationMarks[selectedIndex].IsCorrect){
					gamepadEnterLabel.gameObject.SetActive(true);
					gamepadEnterSprite.gameObject.SetActive(true);
				}else{
					gamepadEnterLabel.gameObject.SetActive(false);
					gamepadEnterSprite.gameObject.SetActive(false);
				}
				
			}
		}
		else if(hopeInput.GetButtonDown("Cancel") && !IsGlobeRotating()){
			// Cancel is ignored while the globe rotates; if a window was open it is closed and the
			// marker label restored.
			if(isViewingCity){
				manager.OnDetailWindowClose();
				UIEarthTargetMarkLabel.Instance.EnableLabel(true);
				
				gamepadCloseLabel.gameObject.SetActive(false);
				gamepadCloseSprite.gameObject.SetActive(false);
				gamepadEnterLabel.gameObject.SetActive(true);
				gamepadEnterSprite.gameObject.SetActive(true);
				
			}
			// Also runs when no window was open, leaving the state at browsing.
			isViewingCity = false;
		}
	}
	
	/// <summary>
	/// Makes the selected marker current (which updates the shared label) and hovered, then turns
	/// the globe to its angle.
	/// </summary>
	private void RotateToSelected(){
		UIEarthTargetMark.currentTargetMark = locationMarks[selectedIndex];
		locationMarks[selectedIndex].IsMouseCurrentlyHovering = true;
		float angle = locationMarks[selectedIndex].GetRotationOnGlobeInDegrees();
		rotaterAuto.OnGotoTargetPosition(angle, false);
	}
	
	/// <summary>
	/// True while the detail window exists and is playing its show animation.
	/// </summary>
	private bool IsWaitingForUIAnimation(){
		return manager.DetailWindowController != null && manager.DetailWindowController.IsShowingAnimation;
	}
	/// <summary>
	/// Any iTween component on this object counts as rotation in progress.
	/// </summary>
	private bool IsGlobeRotating(){
		iTween tween = gameObject.GetComponent<iTween>();
		return tween != null;
	}

}
