// Stand-in for UnityEngine.Debug: logs to the console and to Application.logMessageReceived; draws nothing.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message) { Write(LogType.Log, message); }
		/// <summary>
		/// Context is ignored here; in the Unity editor it highlights that object for the console
		/// entry.
		/// </summary>
		public static void Log(object message, Object context) { Write(LogType.Log, message); }
		public static void LogWarning(object message) { Write(LogType.Warning, message); }
		public static void LogWarning(object message, Object context) { Write(LogType.Warning, message); }
		public static void LogError(object message) { Write(LogType.Error, message); }
		public static void LogError(object message, Object context) { Write(LogType.Error, message); }

		public static void LogException(Exception exception) { LogException(exception, null); }

		public static void LogException(Exception exception, Object context)
		{
			string message = exception.GetType().Name + ": " + exception.Message;
			Send(LogType.Exception, message, exception.StackTrace ?? string.Empty);
		}

		/// <summary>
		/// Unity compiles Assert calls only with UNITY_ASSERTIONS defined; this stub always checks.
		/// </summary>
		public static void Assert(bool condition)
		{
			if (!condition)
				Write(LogType.Assert, "Assertion failed");
		}

		public static void Assert(bool condition, object message)
		{
			if (!condition)
				Write(LogType.Assert, message);
		}

		public static void Assert(bool condition, string message)
		{
			if (!condition)
				Write(LogType.Assert, message);
		}

		public static void Assert(bool condition, object message, Object context)
		{
			if (!condition)
				Write(LogType.Assert, message);
		}

		/// <summary>
		/// These draw nothing here; Unity draws them in the Scene view.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
		public static void DrawRay(Vector3 start, Vector3 dir) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }

		private static void Write(LogType type, object message)
		{
			string text = message == null ? "Null" : message.ToString();
			string stackTrace = Application.HasLogCallbacks ? new System.Diagnostics.StackTrace(2, true).ToString() : string.Empty;
			Send(type, text, stackTrace);
		}

		private static void Send(LogType type, string text, string stackTrace)
		{
			if (type == LogType.Log)
				Console.Out.WriteLine(text);
			else
				Console.Error.WriteLine(type + ": " + text);
			Application.CallLogCallbacks(text, stackTrace, type);
		}
	}
}
