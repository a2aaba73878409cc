/*
 * Hosts the log server and draws a control panel beside the Logger output. Start opens a server
 * for up to 32 connections on port 25000. OnGUI draws buttons to clear or save the log and to drop
 * the connected device, then draws the log itself. OnPlayerConnected drops any second device, so
 * only one device sends logs at a time.
 */
using UnityEngine;
using System.IO;
using System;

public class NetworkHandlerHost : MonoBehaviour
{
	string dialogueText;

	public void Start()
	{
		DontDestroyOnLoad(gameObject);

		// NAT punch-through is requested only when the machine has no public address.
		bool useNat = !Network.HavePublicAddress();
		Network.InitializeServer(32, 25000, useNat);
	}

	private void OnGUI()
	{
		// The panel fills the right 20% of the screen, beside the log view that drawGUI draws
		// across the left 80%.
		GUILayout.BeginArea(new Rect(Screen.width * 0.8f, 0, Screen.width * 0.2f, Screen.height));
		GUILayout.Label("My IP: " + Network.player.ipAddress, GUILayout.MaxHeight(Screen.height * 0.05f));
		if (GUILayout.Button("Clear Log", GUILayout.MaxHeight(Screen.height * 0.1f)))
		{
			Logger.clearLog();
		}
		if (GUILayout.Button("Save Log", GUILayout.MaxHeight(Screen.height * 0.1f)))
		{
			string directoryPath = Application.persistentDataPath + "/Logs/";
			if (!Directory.Exists(directoryPath))
			{
				Directory.CreateDirectory(directoryPath);
			}
			// The timestamp uses a 12-hour clock plus AM/PM, and the name ends in ".bin.txt", for
			// example text-2020-01-02_03-04-05-PM.bin.txt.
			string logDestination = directoryPath + string.Format("text-{0:yyyy-MM-dd_hh-mm-ss-tt}.bin", System.DateTime.Now) + ".txt";
			StreamWriter fileOut = new StreamWriter(logDestination);
			// Splitting on "\n" and writing each piece with WriteLine rewrites the text with
			// platform line endings. The trailing newline of the log produces one empty last line.
			string[] stringLines = Logger.totalPrintTexts.Split(new string[] { "\n" }, System.StringSplitOptions.None);
			foreach (string line in stringLines)
			{
				fileOut.WriteLine(line);
			}
			fileOut.Close();

			dialogueText = "Log saved to: " + logDestination;
		}

		if (Network.connections.Length >= 1)
		{
			if (GUILayout.Button("Boot Current Device", GUILayout.MaxHeight(Screen.height * 0.1f)))
			{
				// Only one device can be connected, so index 0 is that device.
				Network.CloseConnection(Network.connections[0], true);
			}
		}

		GUILayout.Label(dialogueText, GUILayout.MaxHeight(Screen.height * 0.2f));

		GUILayout.EndArea();
		Logger.drawGUI();
	}

	private void OnPlayerConnected(NetworkPlayer newtworkPlayer)
	{
		// The new player is already counted, so a count of 2 means another device was connected
		// first, and the newcomer is dropped.
		if (Network.connections.Length >= 2)
		{
			Network.CloseConnection(newtworkPlayer, true);
		}
	}
}
