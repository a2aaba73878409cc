/*
 * Clicking closes the linked autosave warning once its prompt is showing.
 */
using UnityEngine;

public class UIPS4AutoSaveWarningButton : MonoBehaviour {

	[SerializeField]
	private UIPS4AutoSaveWarning uiWarning = null;

	private void OnClick() {

		uiWarning.Close();
	}
}
