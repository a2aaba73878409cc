/*
 * Fades a named UI group in on start and out on stop, using separate fade times. Each call first
 * picks the UIGroupToggle from either the network bar or the network UI singleton, as set in
 * uiSource, so the choice follows whichever instance exists at that moment. A missing instance
 * leaves the toggle null and logs an error.
 */
using UnityEngine;

public class UIDisplayEvent : DynamicEvent {
	private enum UISource {
		NetworkBar,
		NetworkMode
	}

	[SerializeField]
	UISource uiSource;

	[SerializeField]
	string uiGroupName;

	[SerializeField]
	float fadeInTime;

	[SerializeField]
	float fadeOutTime;

	UIGroupToggle uiGroupToggle;

	public override void StartEvent() {
		SelectUIGroupToggle();

		if (uiGroupToggle != null) {
			uiGroupToggle.FadeInGroup(uiGroupName, fadeInTime);
		}
		else {
			Debug.LogError(string.Format("[UIDisplayEvent] UI Group Toggle is null, can not fade in {0} in {1}", uiGroupName, uiSource), this);
		}
	}

	public override void StopEvent() {
		SelectUIGroupToggle();

		if (uiGroupToggle != null) {
			uiGroupToggle.FadeOutGroup(uiGroupName, fadeOutTime);
		}
		else {
			Debug.LogError(string.Format("[UIDisplayEvent] UI Group Toggle is null, can not fade out {0} in {1}", uiGroupName, uiSource), this);
		}
	}

	/// <summary>
	/// Runs again on every start and stop rather than caching once, and every branch assigns the
	/// field, so a toggle from an earlier call is never reused.
	/// </summary>
	private void SelectUIGroupToggle() {
		switch (uiSource) {
			case UISource.NetworkBar:
				if (UINetworkBar.Instance != null) {
					uiGroupToggle = UINetworkBar.Instance.UIGroupToggle;
				}
				else {
					uiGroupToggle = null;
					Debug.LogError(string.Format("[UIDisplayEvent] UI Network Bar instance is null, can not fade {0} in {1}", uiGroupName, uiSource), this);
				}
				break;
			case UISource.NetworkMode:
				if (UINetwork.Instance != null) {
					uiGroupToggle = UINetwork.Instance.UIGroupToggle;
				}
				else {
					uiGroupToggle = null;
					Debug.LogError(string.Format("[UIDisplayEvent] UI Network instance is null, can not fade {0} in {1}", uiGroupName, uiSource), this);
				}
				break;
			// Not reached for the two declared values, but it still clears the toggle for any
			// other stored value.
			default:
				uiGroupToggle = null;
				break;
		}
	}
}
