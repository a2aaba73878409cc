/*
 * Keeps one persistent object that downloads a table of host names and IP addresses, tracks the
 * connection state through Unity's network callbacks, and connects to a chosen host by name on
 * port 25000.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NetworkHandlerClient : MonoBehaviour
{
	private static Dictionary<string, string> ipNames = new Dictionary<string, string>();


	public static bool connected { get; private set; }


	private void Start()
	{
		// Any other instance in the scene makes this one destroy itself before it persists or
		// starts the download.
		foreach (System.Object o in FindObjectsOfType(typeof(NetworkHandlerClient)))
		{
			if (o != this)
			{
				Destroy(gameObject);
				return;
			}
		}
		DontDestroyOnLoad(gameObject);

		StartCoroutine(retrieveLoggingIPs());
	}

	private IEnumerator retrieveLoggingIPs()
	{
		WWW www = new WWW(IOSDataHolder.instance.loggerIPFileURL);
		yield return www;

		if (string.IsNullOrEmpty(www.text))
		{
			yield break;
		}

		string[] lines = www.text.Split(new string[] { "\n" }, System.StringSplitOptions.RemoveEmptyEntries);
		for (int i = 0; i < lines.Length; i++)
		{
			if (i % 2 == 0 && i + 1 < lines.Length)
			{
				ipNames.Add(lines[i], lines[i + 1]);
			}
		}
	}

	private void OnConnectedToServer()
	{
		connected = true;
	}

	private void OnDisconnectedFromServer(NetworkDisconnection diconnection)
	{
		connected = false;
	}

	public static IEnumerable<string> ipHostNames
	{
		get
		{
			foreach (string key in ipNames.Keys)
			{
				yield return key;
			}
		}
	}

	public static void connectToHost(string hostName)
	{
		// The keys are scanned linearly, and a name that is not in the table does nothing.
		foreach (string ipKey in ipNames.Keys)
		{
			if (ipKey == hostName)
			{
				Network.Connect(ipNames[ipKey], 25000);
				break;
			}
		}
	}
}
