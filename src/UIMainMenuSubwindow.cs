/*
 * Fades the panel in whenever its object is enabled and fades it out on Hide, deactivating it
 * afterwards; both directions drive alpha through Changing, and subclasses can override
 * HideComplete.
 */
using UnityEngine;

[RequireComponent (typeof(UIPanel))]
public class UIMainMenuSubwindow : MonoBehaviour {
	public float duration = 0.3f;
	void OnEnable () {
		Enable ();
	}
	protected void Enable () {
		GetComponent<UIPanel>().alpha = 0;
		// Destroying an existing iTween component, such as one left by an unfinished Hide, stops
		// its HideComplete from deactivating the freshly shown window.
		if (GetComponent<iTween>()) {
			Destroy(GetComponent<iTween>());
		}
		iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1, "time", duration, "delay", 0, "onupdate", "Changing", "easetype", iTween.EaseType.easeOutQuad));
	}
	
	void Changing (float val) {
		GetComponent<UIPanel>().alpha = val;
	}
	
	public void Hide () {
		iTween.ValueTo(gameObject, iTween.Hash("from", 1, "to", 0, "time", duration, "delay", 0, "onupdate", "Changing", "oncomplete", "HideComplete", "easetype", iTween.EaseType.easeOutQuad));
	}
	
	protected virtual void HideComplete () {
		gameObject.SetActive(false);
	}
}
