/*
 * Puts its object on the touch-area layer and lets touch handling swap a touched object for a
 * configured redirect target.
 */
using UnityEngine;

public class TouchRedirect : MonoBehaviour {
	[SerializeField] GameObject _redirectTo;

	void Awake() {
		gameObject.layer = RepubliqueCollision.TouchAreaAddress;
	}

	public static bool Try(ref GameObject touchedObject) {
		TouchRedirect redirector = touchedObject.GetComponent<TouchRedirect>();

		if (redirector != null) {
			touchedObject = redirector._redirectTo;

			return true;
		}

		return false;
	}
}
