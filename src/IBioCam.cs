using UnityEngine;

/// <summary>
/// A view the player can switch to: a security camera or the phone.
/// </summary>
public interface IBioCam {
	Vector3 Position { get; }
	Camera AssignedCamera { get; }
	string AudioBusSnapshot { get; }
	IBioCamInput PlayerInput { get; }

	void OnSwitchedTo(bool manually);
	void OnSwitchedFrom(bool toDifferent);
}
