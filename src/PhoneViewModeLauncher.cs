/*
 * Guards entry to and exit from phone view through static calls. AttemptLaunch treats an existing
 * PhoneView state as success, then runs a chain of checks on camera state, transition, player,
 * disable requests, network state, capture, respawn animation and lockout, and finishes by
 * equipping the phone item. AttemptClose ends the current phone view only when allowed.
 */
using UnityEngine;

public class PhoneViewModeLauncher {
	/// <summary>
	/// Any outstanding request made through Disable blocks launching; closing does not check it.
	/// </summary>
	static RequestCounter disable = new RequestCounter();
	public static IRequestable Disable { get { return disable; } }

	public static bool AttemptLaunch()
	{
		NetworkMode.UserControlState curState = NetworkMode.GetUserControlState();
		if (curState == NetworkMode.UserControlState.PhoneView) {
			return true; // no-op it!
		}

		if (!NetworkMode.Is3DWorldCameraState(curState)) {
			return false; // not supported
		}

		if (PhoneViewMode.IsInTranstition()) {
			return false;
		}

		Actor player = AbcController.GetActiveInputReceiver();
		if (player == null || disable.HasRequests()) {
			return false;
		}

		if (NetworkMode.GetNetworkModeState() != NetworkMode.State.IDLE) {
			return false;
		}

		if (player.IsInCaptureStruggle() || player.IsCaptured()) {
			return false;
		}

		if (player.IsPlayingAnimationTag(AnimHashes.respawn, 0)) {
			return false;
		}

		if (PhoneViewMode.Instance != null && PhoneViewMode.Instance.LockedOut) {
			return false;
		}

		MasterInventory inv = player.GetInventory();
		if (inv == null) {
			return false;
		}

		// Equipping the phone item is the launching step, and a failed equip returns false.
		if (!inv.EquipItemByID("EP4Phone")) {
			return false;
		}

		// Item selection is left only after a successful equip, so a failed launch keeps it open.
		if (curState == NetworkMode.UserControlState.ItemSelection) {
			EquipmentSelectionMode.TryExit();
		}

		return true;
	}

	public static void AttemptClose()
	{
		// Closing is skipped during ENHANCE, while locked out, during a transition, or with no
		// instance.
		if (NetworkMode.GetNetworkModeState() != NetworkMode.State.ENHANCE && PhoneViewMode.Instance != null && !PhoneViewMode.Instance.LockedOut && !PhoneViewMode.IsInTranstition()) {
			PhoneViewMode.Instance.End();
		}
	}
}
