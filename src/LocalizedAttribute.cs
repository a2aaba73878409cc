using System;
using UnityEngine;

/// <summary>
/// Marks a string field with a localisation id. LocalizeStrings reads the fields of the
/// compile-time type T, so fields declared only on a subclass are not filled when T is the base
/// type.
/// </summary>
public class LocalizedAttribute: System.Attribute
{
	string _id;

	public LocalizedAttribute(string id)
	{
		_id = id;
	}

	/// <summary>
	/// Gets the localized message for the id of this attribute
	/// </summary>
	/// <returns> the localized string value</returns>
	public string Localize()
	{
		return HardcodedLocalizedTextManager.getLocalizedString(_id);
	}

	/// <summary>
	/// Get a specific localized message
	/// </summary>
	public bool Localize(out string localized)
	{
		return HardcodedLocalizedTextManager.getLocalizedString(_id, out localized);
	}

	/// <summary>
	/// Converts all strings in an object of a specified type using the localizaion manager
	/// </summary>
	public static void LocalizeStrings<T>(T objectToLocalize)
	{
		// Get all the fields in the specified type
		var fields = typeof(T).GetFields();

		// Loop through each field
		for (int i = 0; i < fields.Length; i++)
		{
			// Check if the field is a string
			if (fields[i].FieldType == typeof(string))
			{
				// Get the attribute of this member of the string
				var attribute = AttributeUtil.GetAttribute<LocalizedAttribute>(fields[i]);

				// Check data in the attribute
				if (attribute != null
					&& !String.IsNullOrEmpty(attribute._id))
				{
					// Set the value
					fields[i].SetValue(objectToLocalize, attribute.Localize());
				}
			}
		}
	}
}

public class LogHandler
{
	private static LogHandler _instance;

	private static bool _quitOnException;

	private LogHandler()
	{
		// This is the only place HandleLog is attached, and BeginListening creates at most one
		// instance, so each log message is relayed once.
		Application.logMessageReceived += HandleLog;
	}

	/// <summary>
	/// This is static, so callbacks registered before BeginListening are kept but receive nothing
	/// until listening starts.
	/// </summary>
	private static event Application.LogCallback _clientCallbacks;

	/// <summary>
	/// If set to <c>true</c>, application will quit automatically on the first occurrance of a log.LogType.Exception
	/// </summary>
	/// <value><c>true</c> if quit on exception; otherwise, <c>false</c>.</value>
	public static bool QuitOnException
	{
		get { return _quitOnException; }
		set { _quitOnException = value; }
	}

	/// <summary>
	/// Must be called before registered callbacks receive any log messages.
	/// </summary>
	public static void BeginListening()
	{
		if (_instance == null)
		{
			_instance = new LogHandler();
		}
	}

	private void HandleLog(string condition, string stackTrace, LogType type)
	{
		// The event is null when no callback is registered.
		if (_clientCallbacks != null)
		{
			_clientCallbacks(condition, stackTrace, type);
		}

		// This check runs after the listeners are called, so they still receive the exception
		// message before the game quits.
		if (_quitOnException && (type == LogType.Exception))
		{
			Application.Quit();
		}
	}

	/// <summary>
	/// Registers the log callback.
	/// </summary>
	/// <description>
	/// This callback will go through the call chain:
	/// 
	/// Unity.LogSystem -> LogHandler -> client subscribers.
	/// </description>
	/// <param name="callback"></param>
	public static void RegisterLogCallback(Application.LogCallback callback)
	{
		_clientCallbacks += callback;
	}

	/// <summary>
	/// Unregisters an additional client callback from the Log Handler.
	/// </summary>
	/// <param name="callback"></param>
	public static void UnregisterLogCallback(Application.LogCallback callback)
	{
		_clientCallbacks -= callback;
	}
}

public static class PellelorCriExtension
{
	public static bool GetCueInfo(string cueSheet, string cueName, out CriAtomEx.CueInfo cueInfo)
	{
		CriAtomExAcb acb = null;
		// A null or empty sheet name skips the lookup and returns false with a default cueInfo.
		if (!string.IsNullOrEmpty(cueSheet))
		{
			acb = CriAtom.GetAcb(cueSheet);
		}
		bool result;
		if (acb != null)
		{
			result = acb.GetCueInfo(cueName, out cueInfo);
		}
		else
		{
			cueInfo = default(CriAtomEx.CueInfo);
			result = false;
		}
		return result;
	}

	public static long GetCueLength(string cueSheet, string cueName)
	{
		CriAtomEx.CueInfo cueInfo;
		long result;
		if (PellelorCriExtension.GetCueInfo(cueSheet, cueName, out cueInfo))
		{
			result = cueInfo.length;
		}
		else
		{
			// -1 means the sheet or cue was not found. This keeps it distinct from a real length
			// of zero.
			result = -1L;
		}
		return result;
	}

	public static string GetCueUserData(string cueSheet, string cueName)
	{
		CriAtomEx.CueInfo cueInfo;
		string result;
		if (PellelorCriExtension.GetCueInfo(cueSheet, cueName, out cueInfo))
		{
			result = cueInfo.userData;
		}
		else
		{
			// A failed lookup gives an empty string, the same as a cue whose user data is empty.
			result = string.Empty;
		}
		return result;
	}
}

[Serializable]
public class CriAtomCueSheet
{
	public CriAtomExAcb acb;

	public string name = string.Empty;

	public string acbFile = string.Empty;

	public string awbFile = string.Empty;
}
