/*
 * Loads phone-call prefabs from Resources by folder plus name and activates them. Activate records
 * the call object's name as a ProgressionMgr event ID. The AttemptToLaunchPhoneCall overloads skip
 * calls whose ID is already triggered or whose caller is unavailable, and the PhoneCallStartInfo
 * overload delegates to the name and folder overload. LaunchPhoneCall loads and activates without
 * checking the trigger state.
 */
using UnityEngine;

public class DynamicPhoneCallLauncher {
	public const string COOPER_FOLDER = "Prefabs/CooperCalls/";
	public const string BROKER_FOLDER = "Prefabs/BrokerCalls/";

	public static readonly PhoneCallStartInfo COOPER_CALL_CONFINEMENT = new PhoneCallStartInfo("CooperCall_Confinement", COOPER_FOLDER);
	public static readonly PhoneCallStartInfo COOPER_CALL_BATTERY = new PhoneCallStartInfo("CooperCall_Battery", COOPER_FOLDER);
	public static readonly PhoneCallStartInfo COOPER_CALL_DIFFICULTY = new PhoneCallStartInfo("CooperCall_DifficultySelect", COOPER_FOLDER);
	public static readonly PhoneCallStartInfo BROKER_CALL_RESPAWN = new PhoneCallStartInfo("Broker_Respawn", BROKER_FOLDER);
	public static readonly PhoneCallStartInfo BROKER_CALL_KEY_TAKEN = new PhoneCallStartInfo("Broker_Key_Taken", BROKER_FOLDER);
	public static readonly PhoneCallStartInfo BROKER_CALL_RESPAWN_AND_KEY_TAKEN = new PhoneCallStartInfo("Broker_Respawn_Key_Taken", BROKER_FOLDER);
	public static readonly PhoneCallStartInfo BROKER_CALL_RESPAWN_GARDEN_PUZZLE_REDO = new PhoneCallStartInfo("Broker_Respawn_Puzzle_Redo", BROKER_FOLDER);

	public class PhoneCallStartInfo {
		private readonly string prefabName;
		private readonly string prefabPath;

		public PhoneCallStartInfo(string prefabName, string prefabPath) {
			this.prefabName = prefabName;
			this.prefabPath = prefabPath;
		}

		public string PrefabName {
			get { return this.prefabName; }
		}

		public string PrefabPath {
			get { return this.prefabPath; }
		}

		/// <summary>
		/// The event ID is the prefab name itself.
		/// </summary>
		public string EventName {
			get { return this.prefabName; }
		}
	}
	
	public static void AttemptToLaunchPhoneCall(PhoneCallStartInfo startInfo) {
		AttemptToLaunchPhoneCall(startInfo.PrefabName, startInfo.PrefabPath);
	}

	public static void AttemptToLaunchPhoneCall(string name, string folder) {
		// Name and manager are checked before ProgressionMgr.Instance is used.
		if (!string.IsNullOrEmpty(name)
				&& ProgressionMgr.Instance != null
				&& !ProgressionMgr.Instance.HasEventIDTriggered(name)
				&& IsCallerAvailable(name)) {
			LaunchPhoneCall(name, folder, true);
			ProgressionMgr.Instance.SetEventIDToTriggered(name);
		}
	}

	private static bool IsCallerAvailable(string prefabName) {
		// Any call whose name starts with "Cooper" is blocked once "Cooper_AFK" has triggered.
		// Other callers always pass.
		bool available = !prefabName.StartsWith("Cooper") || !ProgressionMgr.Instance.HasEventIDTriggered("Cooper_AFK");
		return available;
	}

	/// <summary>
	/// Instantiate phone call and mark the event triggered in ProgressionMgr.
	/// </summary>
	public static bool LaunchPhoneCall(PhoneCallStartInfo startInfo, bool selfDestruct) {
		return LaunchPhoneCall(startInfo.PrefabName, startInfo.PrefabPath, selfDestruct);
	}

	/// <summary>
	/// Returns false for an empty name or folder, a prefab that fails to load, or a prefab without
	/// a PhoneCall component.
	/// </summary>
	public static bool LaunchPhoneCall(string name, string folder, bool selfDestruct) {
		if (!string.IsNullOrEmpty(name) && !string.IsNullOrEmpty(folder)) {
			var resourcePath = folder + name;
			GameObject callPrefab = Resources.Load(resourcePath) as GameObject;
			if (callPrefab != null) {
				var callInstance = Object.Instantiate(callPrefab) as GameObject;
				if (callInstance != null) {
					// The trimmed name is the ID that Activate records as triggered.
					callInstance.name = callInstance.name.RemoveEnd("(Clone)");
					var phoneCall = callInstance.GetComponent<PhoneCall>();
					if (phoneCall != null) {
						phoneCall.DestroyWhenFinished = selfDestruct;
						Activate(phoneCall);
						return true;
					}
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Call Activate on the PhoneCall and mark it triggered in ProgressionMgr if applicable.
	/// </summary>
	public static void AttemptToLaunchPhoneCall(PhoneCall phoneCall) {
		if (phoneCall != null) {
			var callName = phoneCall.gameObject.name;
			// A call already in the scene also needs its caller present.
			if (!string.IsNullOrEmpty(callName) && ProgressionMgr.Instance != null && !phoneCall.CallerIsGone() && !ProgressionMgr.Instance.HasEventIDTriggered(callName)) {
				Activate(phoneCall);
			}
		}
	}

	private static void Activate(PhoneCall phoneCall) {
		// The event is marked as triggered right after the activation request, whatever that
		// request leads to.
		phoneCall.RequestActivate();
		var name = phoneCall.gameObject.name;
		ProgressionMgr.Instance.SetEventIDToTriggered(name);
	}
}
