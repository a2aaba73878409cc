using UnityEngine;

/// <summary>
/// A tutorial step's listener: it marks itself completed, once, when the input it waits for comes.
/// </summary>
public abstract class InputListenter : MonoBehaviour {
	protected bool inputCompleted;

	protected virtual void Start() {
		inputCompleted = false;
	}

	protected void Complete() {
		inputCompleted = true;
	}
}
