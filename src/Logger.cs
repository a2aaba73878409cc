/*
 * Collects log lines on the server into one newest-first text block and draws it in a scrollable
 * label. The static printToLog finds or creates a single Logger component and passes the text to
 * the private RPC overload. That overload prints the text locally. On the server it also stores
 * the line and rebuilds totalPrintTexts; on a client it forwards the line to the server, where the
 * same method runs. drawGUI must be called from an OnGUI handler, and it measures the text again
 * only after new text has arrived.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The client branch sends its RPC through this NetworkView, so the component must always be
/// present.
/// </summary>
[RequireComponent(typeof(NetworkView))]
public class Logger : MonoBehaviour
{
	private static Logger _instance;
	private static List<string> printTexts = new List<string>();
	private static Vector2 scrollPosition;

	/// <summary>
	/// Set whenever the text changes, so drawGUI measures the label once per change rather than
	/// every frame.
	/// </summary>
	private static bool resizeScrollSize = false;
	private static Vector2 screenSize = new Vector2();

	/// <summary>
	/// Print the specified logText. This method ensures that network logs are collected in a server buffer.
	/// </summary>
	/// <param name="logText">Log text.</param>
	public static void printToLog(System.Object logText)
	{
		createInstance();

		// Converting to string first selects the private string overload, which is the method the
		// RPC targets by name.
		_instance.printToLog(logText.ToString());
	}

	[RPC]
	private void printToLog(string logText)
	{
		print(logText);
		if (Network.isServer)
		{
			printTexts.Add(logText.ToString());

			// The whole block is rebuilt on every call with the newest entry first: logging "a"
			// and then "b" gives "b\na\n".
			totalPrintTexts = string.Empty;
			List<string> reverseOrdered = new List<string>(printTexts);
			reverseOrdered.Reverse();
			foreach (string text in reverseOrdered)
			{
				totalPrintTexts += text;
				totalPrintTexts += "\n";
			}

			resizeScrollSize = true;
		}
		else if (Network.isClient)
		{
			// When the game is neither server nor client, the text is only printed and is not
			// stored.
			GetComponent<NetworkView>().RPC("printToLog", RPCMode.Server, logText);
		}
	}

	/// <summary>
	/// Clears the log buffer.
	/// </summary>
	public static void clearLog()
	{
		printTexts = new List<string>();
		totalPrintTexts = string.Empty;
	}

	private static void createInstance()
	{
		if (_instance == null)
		{
			bool objFound = false;
			// The first Logger already in the scene is adopted before a new one is created.
			foreach (System.Object o in GameObject.FindObjectsOfType(typeof(Logger)))
			{
				if (o is Logger)
				{
					_instance = o as Logger;
					objFound = true;
					break;
				}
			}
			if (!objFound)
			{
				GameObject loggerController = new GameObject("Logger");
				DontDestroyOnLoad(loggerController);
				// Adding the Logger also adds the NetworkView it requires, and the object persists
				// across scene loads.
				_instance = loggerController.AddComponent<Logger>();
			}
		}
	}

	public static string totalPrintTexts { get; private set; }

	/// <summary>
	/// Draws the GUI in a scroll view.
	/// </summary>
	public static void drawGUI()
	{
		if (resizeScrollSize)
		{
			screenSize = GUI.skin.label.CalcSize(new GUIContent(totalPrintTexts));
			resizeScrollSize = false;
		}
		// The visible area is the left 80% of the screen. The content rect uses the measured text
		// size, so scrollbars appear once the text outgrows the view.
		scrollPosition = GUI.BeginScrollView(new Rect(0, 0, Screen.width * 0.8f, Screen.height), scrollPosition, new Rect(0, 0, screenSize.x, screenSize.y));
		GUI.color = Color.white;
		GUI.Label(new Rect(0, 0, screenSize.x, screenSize.y), totalPrintTexts);
		GUI.EndScrollView(true);
	}
}
