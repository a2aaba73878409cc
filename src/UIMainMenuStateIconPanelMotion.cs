/*
 * Flashes a named icon: Play sets its sprite, resets it to 0.75 scale and full alpha, then runs
 * two concurrent tweens over duration, one growing it to full size and one fading alpha to zero,
 * and the scale tween's completion deactivates the object.
 */
using UnityEngine;

[RequireComponent (typeof(UIPanel))]
public class UIMainMenuStateIconPanelMotion : MonoBehaviour {
	public float duration = 0.5f;
	float initSize = 0.75f;
	
	public void Play (string button) {
		transform.FindChild("Icon").GetComponent<UISprite>().spriteName = button;
		transform.localScale = Vector3.one * initSize;
		GetComponent<UIPanel>().alpha = 1;
		iTween.ScaleTo(gameObject, iTween.Hash("scale", Vector3.one, "islocal", true, "time", duration, "delay", 0, "oncomplete", "OnComplete", "ignoretimescale", true, "easetype", iTween.EaseType.easeOutQuad));
		// easeInExpo holds alpha near 1 until late in the tween, so the icon fades mostly at the
		// end.
		iTween.ValueTo(gameObject, iTween.Hash("from", 1, "to", 0, "time", duration, "delay", 0, "onupdate", "OnUpdate", "ignoretimescale", true, "easetype", iTween.EaseType.easeInExpo));
	}
	
	void OnUpdate (float val) {
		GetComponent<UIPanel>().alpha = val;
	}
	
	void OnComplete () {
		gameObject.SetActive(false);
	}
}
