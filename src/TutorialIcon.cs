/*
 * Shows a tutorial prompt when one of the assigned triggers is entered, and hides it again when a
 * named progression event is satisfied or a watched object is viewed on screen. Turning it on
 * instantiates a UI prefab, enables the event generator object and subscribes to ObjectOnScreen
 * and ProgressionMgr events; turning it off destroys the UI and undoes those steps. A small state
 * machine (Off, WaitingForNextDisplay, OnDisplay) advanced in Update delays the first display.
 * SetTutorialObjectStates shows or hides named parts of the UI, filtered by build platform.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class TutorialIcon : MonoBehaviour {

	[System.Serializable]
	public class TutorialIconSpriteDataContainer {
		public List<string> GameObjectNameToEnable {
			get { return _gameObjectNameToEnable; }
			set { _gameObjectNameToEnable = value; }
		}
		public PlatformVersioningSystem.BuildPlatformFlags BuildPlatform {
			get { return _buildPlatform; }
			set { _buildPlatform = value; } 
		}

		[SerializeField]
		List<string> _gameObjectNameToEnable;

		[SerializeField]
		[EnumFlagsAttribute]
		PlatformVersioningSystem.BuildPlatformFlags _buildPlatform;

		/// <summary>
		/// Starts with an empty list so SetTutorialObjectStates can loop over instances created in
		/// code without a null check.
		/// </summary>
		public TutorialIconSpriteDataContainer() {
			GameObjectNameToEnable = new List<string>();
		}
	}

	public List<TutorialIconSpriteDataContainer> SpriteData {
		get { return _spriteData; }
		set { _spriteData = value; }
	}

	[SerializeField]
	float _delayToStart;

	[SerializeField]
	List<TutorialIconSpriteDataContainer> _spriteData = new List<TutorialIconSpriteDataContainer>();

	[SerializeField]
	float _intervalBetweenDisplays = 10.0f;

	[SerializeField]
	RepubliqueTrigger[] firedByTriggers;

	[SerializeField]
	GameObject _eventGeneratorObject;

	/// <summary>
	/// Event ID that ends the tutorial when ProgressionMgr reports it satisfied; empty means no
	/// event ends it.
	/// </summary>
	[SerializeField]
	string _displayUntilEventID;

	[SerializeField]
	ObjectOnScreen _objectOnScreenThatTurnOffIcon;

	UITutorial _uiTutorial;

	enum TutorialState {
		Off,
		OnDisplay,
		WaitingForNextDisplay,
	} TutorialState _tutorialState;

	/// <summary>
	/// Seconds since the last ChangeState, reset there and read only by Update.
	/// </summary>
	float _timeOnCurrentState;
	bool _hasBeenOnDisplay;  

	void Start() {
		_timeOnCurrentState = 0.0f;
		_tutorialState = TutorialState.Off;
		_hasBeenOnDisplay = false;

		// The event generator stays inactive until the tutorial is activated.
		if(_eventGeneratorObject != null) {
			_eventGeneratorObject.SetActive(false);
		}

		if(firedByTriggers != null) {
			for(int i = 0; i < firedByTriggers.Length; i++) {
				if(firedByTriggers[i] != null) {
					firedByTriggers[i].OnTriggerEnterEvent += OnFireTriggerEnter;
				}
			}
		}
	}

	void OnDestroy() {
		// Destroying the component while it is active must also destroy the UI and remove the
		// ProgressionMgr and ObjectOnScreen handlers, which would otherwise keep pointing at this
		// destroyed component.
		if(_tutorialState != TutorialState.Off) {
			if(_uiTutorial != null) {
				GameObject.Destroy(_uiTutorial.gameObject);
				_uiTutorial = null;
			}

			OnTutorialDeactivate();
		}

		if(firedByTriggers != null) {
			for(int i = 0; i < firedByTriggers.Length; i++) {
				if(firedByTriggers[i] != null) {
					firedByTriggers[i].OnTriggerEnterEvent -= OnFireTriggerEnter;
				}
			}
		}
	}

	void Update() {
		if(_tutorialState != TutorialState.Off) {
			// Before the first display the timer runs on scaled game time, so a pause also pauses
			// the delay; after that it uses TimeManager.RealtimeDeltaTime.
			if(_hasBeenOnDisplay) {
				_timeOnCurrentState += TimeManager.RealtimeDeltaTime;
			}
			else {
				_timeOnCurrentState += Time.deltaTime;
			}

			// Only the waiting state moves on by itself; OnDisplay lasts until
			// ActivateTutorial(false) is called.
			if(_tutorialState == TutorialState.WaitingForNextDisplay && _timeOnCurrentState > _intervalBetweenDisplays) {
				ChangeState(TutorialState.OnDisplay);
			}
		}
	}

	void ChangeState(TutorialState newTutorialState) {
		// If the UI prefab could not be created, the state still changes but nothing is shown or
		// hidden.
		if(_uiTutorial != null) {
			if(newTutorialState == TutorialState.OnDisplay) {
				SetTutorialObjectStates(true);
				_hasBeenOnDisplay = true;
			}
			else if (newTutorialState == TutorialState.WaitingForNextDisplay) {
				SetTutorialObjectStates(false);
			}
			//this should never happen, turn off otherwise
			else if (newTutorialState == TutorialState.Off) {
				SetTutorialObjectStates(false);
			}
		}

		_tutorialState = newTutorialState;
		_timeOnCurrentState = 0;
	}

	void SetTutorialObjectStates(bool newState) {
		// Each entry whose platform flags match the current platform has every listed name passed
		// to DisplayTutorial with the same on or off value.
		for(int i = 0; i < _spriteData.Count; ++i) {
			//Check if object should exist in this platform
			if(PlatformVersioningSystem.BuildPlatformUtil.ShouldExistOnPlatform(_spriteData[i].BuildPlatform, PlatformVersioningSystem.BuildPlatformUtil.GetPlatform())) {
				//Display it if it should display
				for(int j = 0; j < _spriteData[i].GameObjectNameToEnable.Count; ++j) {
					_uiTutorial.DisplayTutorial(_spriteData[i].GameObjectNameToEnable[j], newState);
				}
			}
		}
	}

	public void ActivateTutorial(bool turnOn) {
		if(turnOn) {
			// Only the first activation creates the UI and subscribes handlers; a repeat call
			// reuses them and just restarts the display timing.
			if(_uiTutorial == null) {
				CreateTutorialUI();

				OnTutorialActivate();
			}

			if(_delayToStart < Mathf.Epsilon) {
				ChangeState(TutorialState.OnDisplay);
			}
			else {
				ChangeState(TutorialState.WaitingForNextDisplay);
				// The timer is preset so that it reaches the interval after the delay. For
				// example, interval 10 and delay 3 start it at 7, so OnDisplay begins about 3
				// seconds later; a delay of 15 starts it at -5.
				_timeOnCurrentState = _intervalBetweenDisplays - _delayToStart;
			}
		}
		else {
			if(_uiTutorial != null) {
				GameObject.Destroy(_uiTutorial.gameObject);
				_uiTutorial = null;

				OnTutorialDeactivate();
			}

			ChangeState(TutorialState.Off);
		}
	}

	void OnTutorialActivate() {
		if(_eventGeneratorObject != null) {
			_eventGeneratorObject.SetActive(true);
		}

		if(_objectOnScreenThatTurnOffIcon != null) {
			_objectOnScreenThatTurnOffIcon.enabled = true;
			_objectOnScreenThatTurnOffIcon.OnViewed += ObjectOnScreenViewed;
		}

		if(GlobalSingletonWrapper<ProgressionMgr>.Instance != null) {
			GlobalSingletonWrapper<ProgressionMgr>.Instance.OnEventSatisfied += OnEventSatisfied;
		}
	}

	void OnTutorialDeactivate() {
		if(_eventGeneratorObject != null) {
			_eventGeneratorObject.SetActive(false);
		}

		if(_objectOnScreenThatTurnOffIcon != null) {
			_objectOnScreenThatTurnOffIcon.OnViewed -= ObjectOnScreenViewed;
			_objectOnScreenThatTurnOffIcon.enabled = false;
		}

		if(GlobalSingletonWrapper<ProgressionMgr>.Instance != null) {
			GlobalSingletonWrapper<ProgressionMgr>.Instance.OnEventSatisfied -= OnEventSatisfied;
		}
	}

	void CreateTutorialUI() {
		// Loads the prefab through WorldProperties, instantiates it and parents it under the UI
		// through UINetworkBar.
		if(_uiTutorial == null && WorldProperties.Instance != null) {
			var prefabGameObject = WorldProperties.Instance.LoadUITutorial();
			if(prefabGameObject != null) {
				GameObject newUITutorial = (GameObject) Instantiate(prefabGameObject);
				_uiTutorial = newUITutorial.GetComponent<UITutorial>();

				UINetworkBar.Instance.ParentToUI(newUITutorial.transform);
			}
		}
	}

	void OnEventSatisfied(string eventID) {
		// Both IDs must be non-empty and compare equal; any other satisfied event is ignored.
		if(!string.IsNullOrEmpty(_displayUntilEventID)
		&& !string.IsNullOrEmpty(eventID)
		&& _displayUntilEventID.CompareTo(eventID) == 0) {
			ActivateTutorial(false);
		}
	}

	void ObjectOnScreenViewed() {
		if(_tutorialState != TutorialState.Off) {
			ActivateTutorial(false);
		}
	}
	
	void OnFireTriggerEnter(Collider other) {
		// Entering a trigger while the prompt is waiting or shown does nothing, so re-entering
		// does not restart the delay.
		if(_tutorialState == TutorialState.Off) {
			ActivateTutorial(true);
		}
	}
}
