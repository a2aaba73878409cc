using UnityEngine;

/// <summary>
/// Monitors whether the player has entered a certain control state and marks this listener as completed when that
/// is the case. This class does not take care of making the player enter this control state, that is the responsibility
/// of the tutorial scheduler and/or the player itself.
/// </summary>
public class ControlStateEnterListener : InputListenter {
	protected NetworkMode.UserControlState controlState;

	protected override void Start() {
		base.Start();
		
		// Subscribes to a static event, so OnDestroy must unsubscribe. inputCompleted makes
		// completion happen once.
		NetworkMode.OnChangeControlState += OnControlStateChanged;
	}

	private void OnControlStateChanged(NetworkMode.UserControlState state) {
		if (!this.inputCompleted && state == this.controlState) {
			this.Complete();
		}
	}

	private void OnDestroy() {
		NetworkMode.OnChangeControlState -= OnControlStateChanged;
	}
}
