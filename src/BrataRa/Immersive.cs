using System;
using UnityEngine;

namespace BrataRa
{
	public static class Immersive
	{
		private static bool _loggingEnabled = false;

		private static bool _hasInitted = false;
		private static AndroidJavaClass _plugin;

		/// <summary>
		/// Class lookup is tried only once. After a failure every call logs and does nothing until
		/// the process restarts.
		/// </summary>
		private static bool CanMakeCalls() {
			if (!_hasInitted) {
				try {
					AndroidJNI.AttachCurrentThread();
					_plugin = new AndroidJavaClass("com/bratara/immersive/Immersive");
				} catch (AndroidJavaException) {
				}

				_hasInitted = true;
			}

			return _plugin != null && _plugin.GetRawClass() != IntPtr.Zero;
		}

		private static void Log(string msg) {
			if (_loggingEnabled) UnityEngine.Debug.Log("[DWImmersive] " + msg);
		}

		/// <summary>
		/// Sets whether the plugin logs in logcat.  Still be generating logs if
		/// you forget to disable this when you ship.
		/// </summary>
		public static void SetLoggingEnabled(bool enabled) {
			// The local flag is set even when the plugin is missing, so the C# log messages still
			// follow it.
			_loggingEnabled = enabled;
			if (CanMakeCalls()) {
				_plugin.SetStatic<bool>("loggingEnabled", enabled);
			} else {
				Log("Can't set logging enabled now.");
			}
		}

		/// <summary>
		/// Changes the amount of time given to the user to disable immersive mode
		/// before it reenters immersive mode.  This needs to be changed from the default
		/// amount of 5 seconds only in rare cases.
		/// </summary>
		public static void SetDelayMillis(long delayMillis) {
			// The value is written to a Java static field, so it holds for all later immersive
			// calls.
			if (CanMakeCalls()) {
				_plugin.SetStatic<long>("delayMillis", delayMillis);
			} else {
				Log("Can't set delay millis now.");
			}
		}

		/// <summary>
		/// Goes into immersive mode for the app.  Even when the SystemUI is redisplayed,
		/// it will be hidden again automatically.
		/// </summary>
		public static void BeginImmersiveMode() {
			if (CanMakeCalls()) {
				_plugin.CallStatic("BeginImmersiveMode");
			} else {
				Log("Can't enter immersive mode now");
			}
		}

		/// <summary>
		/// If the component is in immersive mode, this will cause it to be exited.  If there are
		/// any pending delayed tasks, they will not be processed.  This allows the caller to
		/// more confidently end immersive mode.
		/// </summary>
		public static void EndImmersiveMode() {
			if (CanMakeCalls()) {
				_plugin.CallStatic("EndImmersiveMode");
			} else {
				Log("Can't leave immersive mode now");
			}
		}
	}
}
