/*
 * Shows Android alert dialogs through a Java class and hands each button result to a C# callback.
 * ShowAlert stores the callback under a counter-based id and passes that id to the Java call;
 * alertButtonClicked later receives a string holding that id and a result number, calls the
 * matching callback and forgets it. The callback dictionary and the counter are static, so every
 * instance shares them.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class DWAlertWrapper : MonoBehaviour
{
	public enum ReturnValue {
		Positive = 1,
		Negative = 2,
		Canceled = 3,
		Error = 4,
	}

	/// <summary>
	/// What the two buttons mean; the value is handed on in place of a theme, so YES_NO gets the
	/// device's default theme.
	/// </summary>
	public enum ALERT_BEHAVIOR {
		YES_NO = 0,
	}

	public const int THEME_TRADITIONAL        = 1;
	public const int THEME_HOLO_DARK          = 2;
	public const int THEME_HOLO_LIGHT         = 3;
	public const int THEME_DEVICE_DEFAULT_DARK  = 4;
	public const int THEME_DEVICE_DEFAULT_LIGHT = 5;

	static bool _hasInitted = false;
	static AndroidJavaClass _plugin;

	static void Prepare() {
		if (!_hasInitted) {
			var go = new GameObject("DWAlertWrapper");
			go.AddComponent<DWAlertWrapper>();
			GameObject.DontDestroyOnLoad(go);
			_hasInitted = true;
		}
	}

	/// <summary>
	/// The lookup is retried on each call while _plugin stays null, since a failed lookup leaves it
	/// unset.
	/// </summary>
	static bool CanMakeCalls() {
		Prepare();

		if (_plugin == null) {
			try {
				AndroidJNI.AttachCurrentThread();
				_plugin = new AndroidJavaClass("com.bratara.SnapshotsForUnity.DWAlert");
			} catch (AndroidJavaException) {
			}
		}

		return _plugin != null && _plugin.GetRawClass() != IntPtr.Zero;
	}

	static long _counter = 0;
	static Dictionary<string, object> _callbacks = new Dictionary<string, object>();

	/// <summary>
	/// Ids run "0", "1", "2" and so on, and a callback stays stored until its answer arrives.
	/// </summary>
	static string RegisterDelegates(object callback) {
		string uid = _counter++ + "";
		_callbacks[uid] = callback;
		return uid;
	}

	/// <summary>
	/// Without the plugin, the callback gets Error at once and nothing is registered.
	/// </summary>
	public static void ShowAlert(Action<ReturnValue> callback, string title, string message, string positiveButton, string negativeButton, int theme) {
		if (CanMakeCalls()) {
			_plugin.CallStatic("ShowAlert", RegisterDelegates(callback), title, message, positiveButton, negativeButton, theme);
		} else if (callback != null) {
			callback(ReturnValue.Error);
		}
	}

	/// <summary>
	/// The first button answers Positive and the second Negative; without a second button the
	/// alert has one.
	/// </summary>
	public static void ShowAlert(Action<ReturnValue> callback, string title, string message1, string button1Text, string button2Text = null, ALERT_BEHAVIOR behavior = ALERT_BEHAVIOR.YES_NO) {
		ShowAlert(callback, title, message1, button1Text, button2Text, (int)behavior);
	}

	private void alertButtonClicked(string param) {
        string[] parts = param.Split(';');
		// Expects "id;value", so "3;2" calls callback 3 with Negative.
		if (parts.Length < 2) return;

		ReturnValue rv;
        try {
			rv = (ReturnValue)Int32.Parse(parts[1]);
			// Unknown numbers return early and leave the callback stored.
			if (!Enum.IsDefined(typeof(ReturnValue), rv)) return;
        } catch (FormatException) {
			return;
        } catch (OverflowException) {
			return;
        }

		if (_callbacks.ContainsKey(parts[0]) && _callbacks[parts[0]] != null) {
			((Action<ReturnValue>)_callbacks[parts[0]])(rv);
		}
		_callbacks.Remove(parts[0]);
	}
}
