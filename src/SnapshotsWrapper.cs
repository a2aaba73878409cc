/*
 * Bridges Unity code to a static Java plugin class for sign-in, cloud save Snapshots, achievements
 * and leaderboards. Each public call first makes sure a persistent GameObject carrying this
 * component exists. It then loads the Java class lazily and passes it a fresh id, under which the
 * success, failure and conflict callbacks were stored. The Java side answers with a
 * comma-separated string holding that id and a status, which reaches one of the result methods
 * below. Those methods parse the string, invoke at most one stored callback and drop all three
 * entries. A status of -1 means success throughout.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Class for calling native code for Android.
/// </summary>
public class SnapshotsWrapper : MonoBehaviour {
	// https://docs.unity3d.com/ScriptReference/AndroidJavaClass-ctor.html <- see "Note" and "implementation note"

	static bool _hasInitted = false;
	/// <summary>
	/// Created on first use in CanMakeCalls and kept even if the class lookup failed.
	/// </summary>
	static AndroidJavaClass _plugin;
	/// <summary>
	/// A message prints only when this value is at or below the message's level; it starts at
	/// ERROR, so by default only errors show.
	/// </summary>
	static int _logLevel = (int) SnapshotsLogLevel.ERROR;
	/// <summary>
	/// Source of callback ids; each registration takes the current value and then increments it.
	/// </summary>
	static long _counter = 0;
	/// <summary>
	/// Keyed by callback id. Values are boxed delegates whose type depends on the call, and the
	/// result handler casts them back, so a registering call and its handler must agree on the
	/// type. A null value means no callback.
	/// </summary>
	static Dictionary<string, object> _successDelegates = new Dictionary<string, object>();
	static Dictionary<string, object> _failedDelegates = new Dictionary<string, object>();
	static Dictionary<string, object> _conflictDelegates = new Dictionary<string, object>();


	///
	/// PUBLIC INTERFACES
	///


	public enum SnapshotsLogLevel {
		/// <summary>
		/// Starting VERBOSE at 2 makes DEBUG 3, INFO 4, WARN 5, ERROR 6, ASSERT 7 and NONE 8.
		/// Setting NONE suppresses every message, since none is logged at a level that high.
		/// </summary>
		VERBOSE = 2, DEBUG, INFO, WARN, ERROR, ASSERT, NONE // like android.utils.log levels but with NONE past ASSERT
	}

	/// <summary>
	/// Skips Prepare because no reply is expected. The level is stored on both sides only when the
	/// plugin loads; otherwise the old level stays.
	/// </summary>
	public static void SetLogLevel(SnapshotsLogLevel level) {
		if (CanMakeCalls()) {
			_logLevel = (int) level;
			_plugin.SetStatic("logLevel", (int) level);
		} else {
			if (_logLevel <= (int) SnapshotsLogLevel.ERROR) {
				Debug.LogError("[SnapshotsLib] Cannot set log level now.");
			}
		}
	}

	public static bool IsConnected() {
		Prepare();
		if (CanMakeCalls()) {
			// False also comes back when the plugin is unavailable, so callers cannot tell that
			// case apart from a disconnected state.
			return _plugin.CallStatic<bool>("IsConnected");
		} else {
			if (_logLevel <= (int) SnapshotsLogLevel.ERROR) {
				Debug.LogError("[SnapshotsLib] Cannot check if connected now.");
			}
			return false;
		}
	}

	public static void SignIn(bool silently, Action onSignInSucceeded = null, Action<int> onSignInFailed = null) {
		Prepare();

		// When the plugin cannot be reached, nothing is registered, so neither callback ever runs
		// and callers see only the log line. The same holds for every call below.
		if (CanMakeCalls()) {
			_plugin.CallStatic("SignIn",
								 RegisterDelegates(onSignInSucceeded, onSignInFailed, null),
								 silently);
		} else {
			if (_logLevel <= (int) SnapshotsLogLevel.ERROR) {
				Debug.LogError("[SnapshotsLib] Cannot authenticate now.");
			}
		}
	}

	public static void SignOut(Action onSignOutSucceeded = null, Action<int> onSignOutFailed = null) {
		Prepare();

		if (CanMakeCalls()) {
			_plugin.CallStatic("SignOut",
								 RegisterDelegates(onSignOutSucceeded, onSignOutFailed, null));
		} else {
			if (_logLevel <= (int) SnapshotsLogLevel.ERROR) {
				Debug.LogError("[SnapshotsLib] Cannot disconnect now.");
			}
		}
	}

	// Fetches the player's Snapshots.
	public static void Fetch(bool forceReload, Action<int,bool> onFetchSucceeded = null, Action<int> onFetchFailed = null) {
		Prepare();

		// The success callback must be Action<int,bool> to match SnapshotsIntResult. That handler
		// passes the reply's integer payload, plus true when the status was 3 or 4 rather than -1.
		if (CanMakeCalls()) {
			_plugin.CallStatic("Fetch",
								 RegisterDelegates(onFetchSucceeded, onFetchFailed, null),
								 forceReload);
		} else {
			if (_logLevel <= (int) SnapshotsLogLevel.ERROR) {
				Debug.LogError("[SnapshotsLib] Cannot fetch now.");
			}
		}
	}

	public static void CommitSnapshot(string snapPath,
									  string coverPath,
									  string metaPath,
									  Action onCommitSucceeded = null,
									  Action<int> onCommitFailed = null,
									  Action<string> onCommitConflicted = null) {
		Prepare();

		// All three callbacks are registered. On status 4004 the conflict callback, if one was
		// given, receives the reply's third field; otherwise the failure callback gets 4004.
		if (CanMakeCalls()) {
			_plugin.CallStatic("CommitSnapshot",
								 RegisterDelegates(onCommitSucceeded, onCommitFailed, onCommitConflicted),
								 snapPath,
								 coverPath,
								 metaPath);
		} else {
			if (_logLevel <= (int) SnapshotsLogLevel.ERROR) {
				Debug.LogError("[SnapshotsLib] Cannot commit now.");
			}
		}
	}

	public static void ChooseSnapshot(string title,
									  bool showNewGame,
									  bool allowDelete,
									  int maxShown,
									  Action<string> onChooseSucceeded = null,
									  Action<int> onChooseFailed = null) {
		Prepare();

		// onChooseSucceeded must be Action<string> to match the cast in SnapshotsStringResult,
		// which hands over the reply's third field.
		if (CanMakeCalls()) {
			_plugin.CallStatic("ChooseSnapshot",
								 RegisterDelegates(onChooseSucceeded, onChooseFailed, null),
								 title,
								 showNewGame,
								 allowDelete,
								 maxShown);
		} else {
			if (_logLevel <= (int) SnapshotsLogLevel.ERROR) {
				Debug.LogError("[SnapshotsLib] Cannot choose now.");
			}
		}
	}

	public static void LoadSnapshotData(string snapshotName,
										string snapPath,
										Action onLoadSucceeded = null,
										Action<int> onLoadFailed = null,
										Action<string> onLoadConflicted = null) {
		Prepare();

		if (CanMakeCalls()) {
			_plugin.CallStatic("LoadSnapshotData",
								 RegisterDelegates(onLoadSucceeded, onLoadFailed, onLoadConflicted),
								 snapshotName,
								 snapPath);
		} else {
			if (_logLevel <= (int) SnapshotsLogLevel.ERROR) {
				Debug.LogError("[SnapshotsLib] Cannot load now.");
			}
		}
	}

	public static void CloneFromConflict(string conflictId,
										 string cloneName,
										 Action onCloneSucceeded = null,
										 Action<int> onCloneFailed = null,
										 Action<string> onCloneConflicted = null) {
		Prepare();

		// The resolver in SnapshotsUtils uses this call: its success callback goes on to
		// ResolveConflict, and its failure callback reports that no copy was made.
		if (CanMakeCalls()) {
			_plugin.CallStatic("CloneFromConflict",
								 RegisterDelegates(onCloneSucceeded, onCloneFailed, onCloneConflicted),
								 conflictId,
								 cloneName);
		} else {
			if (_logLevel <= (int) SnapshotsLogLevel.ERROR) {
				Debug.LogError("[SnapshotsLib] Cannot load now.");
			}
		}
	}

	public static void ResolveConflict(string conflictId,
									   bool useMine,
									   bool useTheirs,
									   Action onResolveSucceeded = null,
									   Action<int> onResolveFailed = null,
									   Action<string> onResolveConflicted = null) {
		Prepare();

		// useMine and useTheirs pass straight to Java. A conflict during resolution reports a new
		// conflict id through onResolveConflicted, which the resolver in SnapshotsUtils uses to
		// retry.
		if (CanMakeCalls()) {
			_plugin.CallStatic("ResolveConflict",
								 RegisterDelegates(onResolveSucceeded, onResolveFailed, onResolveConflicted),
								 conflictId,
								 useMine,
								 useTheirs);
		} else {
			if (_logLevel <= (int) SnapshotsLogLevel.ERROR) {
				Debug.LogError("[SnapshotsLib] Cannot load now.");
			}
		}
	}

	// Unique name from the current UTC ticks.
	public static string CreateUniqueSnapshotName() {
		// Ticks count 100-nanosecond intervals, so two calls within the same interval return the
		// same name.
		return DateTime.UtcNow.Ticks.ToString();
	}


	// Gets the player's display name.
	public static void GetPlayerDisplayName(Action<string> onSuccess, Action<int> onFailure) {
		Prepare();

		if (CanMakeCalls()) {
			_plugin.CallStatic("GetPlayerDisplayName",
								RegisterDelegates(onSuccess, onFailure, null));
		} else {
			if (_logLevel <= (int) SnapshotsLogLevel.ERROR) {
				Debug.LogError("[SnapshotsLib] Cannot get name now.");
			}
		}
	}

	public static void UnlockAchievement(string achievementID, Action onSuccess = null, Action onFailure = null) {
		Prepare();

		if (CanMakeCalls()) {
			// The parameterless onFailure is wrapped in an Action<int> that drops the status,
			// because the result handlers cast every failure callback to Action<int>.
			_plugin.CallStatic("UnlockAchievement",
								 RegisterDelegates(onSuccess, onFailure == null ? null : new Action<int>(status => onFailure()), null),
								 achievementID);
		} else {
			if (_logLevel <= (int) SnapshotsLogLevel.ERROR) {
				Debug.LogError("[SnapshotsLib] Cannot unlock now.");
			}
		}
	}

	public static void SubmitScore(string leaderboardID, long score, Action onSuccess = null, Action onFailure = null) {
		Prepare();

		if (CanMakeCalls()) {
			// Uses the same wrapping as UnlockAchievement; the long score passes to Java
			// unchanged.
			_plugin.CallStatic("SubmitScore",
								 RegisterDelegates(onSuccess, onFailure == null ? null : new Action<int>(status => onFailure()), null),
								 leaderboardID,
								 score);
		} else {
			if (_logLevel <= (int) SnapshotsLogLevel.ERROR) {
				Debug.LogError("[SnapshotsLib] Cannot submit now.");
			}
		}
	}

	public static void ShowAchievements(Action onSuccess = null, Action<int> onFailure = null) {
		Prepare();

		if (CanMakeCalls()) {
			// The success callback is a plain Action, which matches the cast in
			// SnapshotsVoidResult.
			_plugin.CallStatic("ShowAchievements",
								 RegisterDelegates(onSuccess, onFailure, null));
		} else {
			if (_logLevel <= (int) SnapshotsLogLevel.ERROR) {
				Debug.LogError("[SnapshotsLib] Cannot show now.");
			}
		}
	}

	public static void ShowLeaderboards(Action onSuccess = null, Action<int> onFailure = null) {
		Prepare();

		if (CanMakeCalls()) {
			_plugin.CallStatic("ShowLeaderboards",
								 RegisterDelegates(onSuccess, onFailure, null));
		} else {
			if (_logLevel <= (int) SnapshotsLogLevel.ERROR) {
				Debug.LogError("[SnapshotsLib] Cannot show now.");
			}
		}
	}


	///
	/// RESULT CALLBACKS FROM JAVA
	///


	void SnapshotsSignInResult(string param) {
		// The request name passed to each handler appears only in log text; callbacks are looked
		// up by the id inside param.
		SnapshotsVoidResult("SignIn", param);
	}

	void SnapshotsSignOutResult(string param) {
		SnapshotsVoidResult("SignOut", param);
	}


	void SnapshotsChooseResult(string param) {
		SnapshotsStringResult("Choose", param);
	}

	void SnapshotsLoadResult(string param) {
		SnapshotsVoidResult("Load", param);
	}

	void SnapshotsCommitResult(string param) {
		SnapshotsVoidResult("Commit", param);
	}

	void SnapshotsFetchResult(string param) {
		SnapshotsIntResult("Fetch", param);
	}


	void SnapshotsCloneResult(string param) {
		SnapshotsVoidResult("Clone", param);
	}

	void SnapshotsResolveResult(string param) {
		SnapshotsVoidResult("Resolve", param);
	}


    void SnapshotsNameResult(string param) {
    	SnapshotsStringResult("GetName", param);
	}


    void SnapshotsShowResult(string param) {
    	SnapshotsVoidResult("Show", param);
    }

    // This exists just to provide an entrypoint for Java methods that don't otherwise need to return on this thread.
    void SnapshotsNoResult(string param) {
    	// This reply is parsed like any void result, so it still runs and removes any callbacks
    	// registered under its id.
    	SnapshotsVoidResult("N/A", param);
    }


    /// <summary>
    /// Expects "id,status" or "id,status,conflictId". For "7,-1" the success Action stored for id 7
    /// runs. For "7,4004,abc" the conflict callback gets "abc" if one is stored; otherwise the
    /// failure callback gets 4004. Any other status goes to the failure callback.
    /// </summary>
    void SnapshotsVoidResult(string request, string param) {
	    if (_logLevel <= (int)SnapshotsLogLevel.INFO) {
	    	Debug.Log("[SnapshotsLib] " + request + " result: " + param);
	    }

		// Only index 2 is read as payload, so any text after a further comma is not passed on.
		string[] paramArray = param.Split(',');
		if (paramArray.Length < 2) {
		    if (_logLevel <= (int)SnapshotsLogLevel.ERROR) {
		    	Debug.LogError("[SnapshotsLib] Improper format for " + request + " result", gameObject);
		    }
			return;
		}

		int status;
		try {
			status = Int32.Parse(paramArray[1]);
		} catch (FormatException) {
		    if (_logLevel <= (int)SnapshotsLogLevel.ERROR) {
		    	Debug.LogError("[SnapshotsLib] Improper format for " + request + " result", gameObject);
		    }
			return;
		} catch (OverflowException) {
		    if (_logLevel <= (int)SnapshotsLogLevel.ERROR) {
		    	Debug.LogError("[SnapshotsLib] Improper format for " + request + " result", gameObject);
		    }
			return;
		}

		if (status == -1) {
			if (_successDelegates.ContainsKey(paramArray[0]) && _successDelegates[paramArray[0]] != null) {
				((Action)_successDelegates[paramArray[0]]).Invoke();
			}
		} else if (status == 4004 &&
				   _conflictDelegates.ContainsKey(paramArray[0]) && _conflictDelegates[paramArray[0]] != null) {
			if (paramArray.Length < 3) {
			    if (_logLevel <= (int)SnapshotsLogLevel.ERROR) {
			    	Debug.LogError("[SnapshotsLib] Improper format for " + request + " result", gameObject);
			    }
				return;
			}
			((Action<string>)_conflictDelegates[paramArray[0]]).Invoke(paramArray[2]);
		} else {
			if (_failedDelegates.ContainsKey(paramArray[0]) && _failedDelegates[paramArray[0]] != null) {
				((Action<int>)_failedDelegates[paramArray[0]]).Invoke(status);
			}
		}

		// Each id is used once: whichever branch ran, all three entries are removed, so a later
		// reply with this id finds nothing.
		_successDelegates.Remove(paramArray[0]);
		_failedDelegates.Remove(paramArray[0]);
		_conflictDelegates.Remove(paramArray[0]);
    }

    /// <summary>
    /// There is no conflict branch here. Only status -1 with a third field reaches the
    /// Action&lt;string&gt; success callback; for example, "3,-1,abc" passes "abc". Any other
    /// status, 4004 included, goes to the failure callback.
    /// </summary>
    void SnapshotsStringResult(string request, string param) {
	    if (_logLevel <= (int) SnapshotsLogLevel.INFO) {
	    	Debug.Log("[SnapshotsLib] " + request + " result: " + param);
	    }

		string[] paramArray = param.Split(',');
		if (paramArray.Length < 2) {
		    if (_logLevel <= (int)SnapshotsLogLevel.ERROR) {
		    	Debug.LogError("[SnapshotsLib] Improper format for " + request + " result", gameObject);
		    }
			return;
		}

		int status;
		try {
			status = Int32.Parse(paramArray[1]);
		} catch (FormatException) {
		    if (_logLevel <= (int)SnapshotsLogLevel.ERROR) {
		    	Debug.LogError("[SnapshotsLib] Improper format for " + request + " result", gameObject);
		    }
			return;
		} catch (OverflowException) {
		    if (_logLevel <= (int)SnapshotsLogLevel.ERROR) {
		    	Debug.LogError("[SnapshotsLib] Improper format for " + request + " result", gameObject);
		    }
			return;
		}

		if (status == -1) {
			if (paramArray.Length < 3) {
			    if (_logLevel <= (int)SnapshotsLogLevel.ERROR) {
			    	Debug.LogError("[SnapshotsLib] Improper format for " + request + " result", gameObject);
			    }
				return;
			}
			if (_successDelegates.ContainsKey(paramArray[0]) && _successDelegates[paramArray[0]] != null) {
				((Action<string>)_successDelegates[paramArray[0]]).Invoke(paramArray[2]);
			}
		} else {
			if (_failedDelegates.ContainsKey(paramArray[0]) && _failedDelegates[paramArray[0]] != null) {
				((Action<int>)_failedDelegates[paramArray[0]]).Invoke(status);
			}
		}

		_successDelegates.Remove(paramArray[0]);
		_failedDelegates.Remove(paramArray[0]);
		_conflictDelegates.Remove(paramArray[0]);
    }

    /// <summary>
    /// Statuses -1, 3 and 4 all count as success and need an integer third field. "5,-1,12" gives
    /// (12, false) and "5,3,12" gives (12, true), while a status such as 2 goes to the failure
    /// callback.
    /// </summary>
    void SnapshotsIntResult(string request, string param) {
	    if (_logLevel <= (int) SnapshotsLogLevel.INFO) {
	    	Debug.Log("[SnapshotsLib] " + request + " result: " + param);
	    }

		string[] paramArray = param.Split(',');
		if (paramArray.Length < 2) {
		    if (_logLevel <= (int)SnapshotsLogLevel.ERROR) {
		    	Debug.LogError("[SnapshotsLib] Improper format for " + request + " result", gameObject);
		    }
			return;
		}

		int status;
		try {
			status = Int32.Parse(paramArray[1]);
		} catch (FormatException) {
		    if (_logLevel <= (int)SnapshotsLogLevel.ERROR) {
		    	Debug.LogError("[SnapshotsLib] Improper format for " + request + " result", gameObject);
		    }
			return;
		} catch (OverflowException) {
		    if (_logLevel <= (int)SnapshotsLogLevel.ERROR) {
		    	Debug.LogError("[SnapshotsLib] Improper format for " + request + " result", gameObject);
		    }
			return;
		}

		if (status == -1 || status == 3 || status == 4) {
			if (paramArray.Length < 3) {
			    if (_logLevel <= (int)SnapshotsLogLevel.ERROR) {
			    	Debug.LogError("[SnapshotsLib] Improper format for " + request + " result", gameObject);
			    }
				return;
			}
			int result;
			try {
				result = Int32.Parse(paramArray[2]);
			} catch (FormatException) {
			    if (_logLevel <= (int)SnapshotsLogLevel.ERROR) {
			    	Debug.LogError("[SnapshotsLib] Improper format for " + request + " result", gameObject);
			    }
				return;
			} catch (OverflowException) {
			    if (_logLevel <= (int)SnapshotsLogLevel.ERROR) {
			    	Debug.LogError("[SnapshotsLib] Improper format for " + request + " result", gameObject);
			    }
				return;
			}
			if (_successDelegates.ContainsKey(paramArray[0]) && _successDelegates[paramArray[0]] != null) {
				((Action<int, bool>)_successDelegates[paramArray[0]]).Invoke(result, status != -1);
			}
		} else {
			if (_failedDelegates.ContainsKey(paramArray[0]) && _failedDelegates[paramArray[0]] != null) {
				((Action<int>)_failedDelegates[paramArray[0]]).Invoke(status);
			}
		}

		_successDelegates.Remove(paramArray[0]);
		_failedDelegates.Remove(paramArray[0]);
		_conflictDelegates.Remove(paramArray[0]);
    }


	///
	/// UTILITY FUNCTIONS
	///

	static void Prepare() {
		// Runs once per process because the flag is static. DontDestroyOnLoad keeps the object,
		// and with it the result methods, alive across scene loads.
		if (!_hasInitted) {
			GameObject singleton = new GameObject("SnapshotsWrapper");
			singleton.AddComponent<SnapshotsWrapper>();
			DontDestroyOnLoad(singleton);

			_hasInitted = true;
		}
	}

	static bool CanMakeCalls() {
		if (_plugin == null) {
			// Attaches the calling thread to the Java VM before the class handle is created.
			AndroidJNI.AttachCurrentThread();
			_plugin = new AndroidJavaClass("com.bratara.SnapshotsForUnity.SnapshotsForUnity");

			// A missing class leaves _plugin non-null with a zero raw handle. As a result this
			// logs once, and later calls return false without retrying the lookup.
			if (_plugin.GetRawClass() == IntPtr.Zero && _logLevel <= (int)SnapshotsLogLevel.ERROR) {
				Debug.LogError("[SnapshotsLib] Plugin handle doesn't point to a valid class!");
			}
		}
		return _plugin != null && _plugin.GetRawClass() != IntPtr.Zero;
	}

	// Stores the callbacks under a new id that the Java side sends back with its result.
	static string RegisterDelegates(object success, object failed, object conflict) {
		// Post-increment gives ids 0, 1, 2 and so on, as strings that the Java reply echoes back.
		string id = _counter++.ToString();
		_successDelegates[id] = success;
		_failedDelegates[id] = failed;
		_conflictDelegates[id] = conflict;

		return id;
	}
}
