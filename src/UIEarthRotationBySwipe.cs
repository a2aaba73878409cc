/*
 * Turns horizontal finger drags into globe rotation: each move adds the x distance since the last
 * event, times sensitivity, to the UIEarthManualRotation's DeltaMovement. The finger handlers are
 * subscribed only while enabled.
 */
using UnityEngine;
using Rewired;

[RequireComponent(typeof(UIEarthManualRotation))]
public class UIEarthRotationBySwipe : MonoBehaviour {

	private UIEarthManualRotation rotater;

	[SerializeField]
	private float sensitivity = 10f;
	
	[SerializeField]
	private bool reverseAxis;

	/// <summary>
	/// Last seen finger x, reset on each finger down so a new touch starts with no delta.
	/// </summary>
	private float currentX = 0f;

	void Awake() {
		rotater = GetComponent<UIEarthManualRotation>();
	}
	
	void OnEnable() {
		FingerGestures.OnFingerDown += FingerGestures_OnFingerDown;
		FingerGestures.OnFingerMove += FingerGestures_OnFingerMove;
	}
	void OnDisable() {
		FingerGestures.OnFingerDown -= FingerGestures_OnFingerDown;
		FingerGestures.OnFingerMove -= FingerGestures_OnFingerMove;
	}

	void FingerGestures_OnFingerDown(int fingerIndex, Vector2 fingerPos) {
		currentX = fingerPos.x;
	}

	void FingerGestures_OnFingerMove(int fingerIndex, Vector2 fingerPos) {
		// Dragging from x 200 to 190 with sensitivity 10 adds 100, or -100 when reversed.
		rotater.DeltaMovement += (currentX - fingerPos.x) * sensitivity * (reverseAxis ? -1f : 1f);
		currentX = fingerPos.x;
	}
}
