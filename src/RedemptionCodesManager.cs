/*
 * Runs the flow for a redemption code. It prompts for a code, sends it encrypted to a validation
 * server, and on a valid reply buys the free season pass through StorekitBridge and then asks the
 * server to invalidate the code. Init must run first: it loads the server's RSA public key and
 * creates a persistent object that runs the coroutine. Each attempt makes a fresh app RSA key pair
 * and sends its public half with the request, and the server's reply is decrypted with that key.
 * inUse blocks a new prompt until EndUsage ends the attempt and discards the key.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

public static class RedemptionCodesManager
{
	/// <summary>
	/// Set in BeginUsage. Every branch that ends an attempt calls EndUsage, directly or after the
	/// purchase callback, to allow the next prompt.
	/// </summary>
	private static bool inUse;

	private static MonoBehaviour coroutineSurrogate;

	private static string currentCode;

	/// <summary>
	/// A new key pair is made per attempt. Only its public parameters are kept in appRSAParameters
	/// for the request body.
	/// </summary>
	private static RSACryptoServiceProvider appRSA;
	private static RSAParameters appRSAParameters;

	const string SERVER_MODULUS = "yc+AN4oeUxMUM4ayoXYp/gMsybwkHNlWofo+t8JRjzqfg0/mseztsL1xs2DX8oRQWQf6CIiLFKeXk1SHtN5wfGqlWEgDIxmSC6jGDc11awmoB7xnyE0nggUZTGEPgaVLcMUZ3sfvD7W1W8+LPyRfpZ2zwrS8zcLNJGWq/mGzX5iXVF3NTCP9XmWIzfo75x86Ue2uWIxniWHIi3tXN2E9qWQgKDgDnDSxlrS0lNhzjKS+NCHECoFO5+lAiYGjX6nvN+1vnNR0TLmOjTzOQrEXmrR6vHXwj9R7NUmVXJCSh6B/vOuOQjWhWEng2K9bIjXFArZCTrhHY1iBgn85vsPhVQ==";
	const string SERVER_EXPONENT = "AQAB";

	private static RSACryptoServiceProvider serverRSA;

	public static void Init()
	{
		serverRSA = new RSACryptoServiceProvider();
		RSAParameters serverRSAParameters = new RSAParameters();
		serverRSAParameters.Modulus = Convert.FromBase64String(SERVER_MODULUS);
		serverRSAParameters.Exponent = Convert.FromBase64String(SERVER_EXPONENT);
		serverRSA.ImportParameters(serverRSAParameters);

		GameObject surrogate = new GameObject("RedemptionCodesManagerCoroutineSurrogate");
		GameObject.DontDestroyOnLoad(surrogate);
		coroutineSurrogate = surrogate.AddComponent<EmptyScript>();
	}

	public static void BeginRedemptionCodeProcess()
	{
		if (!inUse)
		{
			BeginUsage();

			EtceteraBridge.CallAppleTextPrompt(
				"Redemption Code",
				"Please enter your redemption code",
				"Enter code here",
				false,
				HandleRedemptionCodeEntered,
				HandleRedemptionCodeCancelled
			);
		}
	}

	private static void BeginUsage()
	{
		inUse = true;

		appRSA = new RSACryptoServiceProvider();
		// Passing false exports only the modulus and exponent, without the private key.
		appRSAParameters = appRSA.ExportParameters(false);
	}

	private static void EndUsage()
	{
		inUse = false;

		if (appRSA != null)
		{
			appRSA.Clear();
		}
		appRSA = null;
		appRSAParameters = new RSAParameters();
	}

	private static void HandleRedemptionCodeCancelled()
	{
		EndUsage();
	}

	private static void HandleRedemptionCodeEntered(string code)
	{
		StringBuilder codeBuilder = new StringBuilder();
		// Only the first 24 input characters are examined, and of those only letters and digits
		// are kept. For example "ab-12 cd" becomes "ab12cd", so the result can be shorter than 24.
		for (int index = 0, codeLength = code.Length; index < 24 && index < codeLength; index++)
		{
			if (char.IsLetterOrDigit(code[index]))
			{
				codeBuilder.Append(code[index]);
			}
		}
		currentCode = codeBuilder.ToString();

		if (coroutineSurrogate != null)
		{
			coroutineSurrogate.StartCoroutine(SendCodeCoroutine(currentCode));
		}
		else
		{
			Debug.LogError("[RedemptionCodesManager] Corroutine surrogate not found.");
		}
	}

	private static IEnumerator SendCodeCoroutine(string code)
	{
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			EtceteraBridge.CallAppleAlert("Error", "Code validaton is not possible. Please connect your device to the internet.", new AppleAlertButtonData("OK"));
			EndUsage();
			yield break;
		}

		// The request reads the currentCode field, which HandleRedemptionCodeEntered set to the
		// same value passed as code.
		WWW www = SendCodePacket("http://codes.redeemserver.example/api/validate_code", currentCode);

		// wait until the download is done.
		yield return www;

		if (string.IsNullOrEmpty(www.error))
		{
			string message = string.Empty;
			try
			{
				// The reply is base64 text that is decrypted with the app's private key using
				// PKCS#1 v1.5 padding, because false disables OAEP. Any decoding or decryption
				// exception is logged and leaves message empty, which leads to the generic error.
				message = Encoding.UTF8.GetString(appRSA.Decrypt(Convert.FromBase64String(www.text), false));
			}
			catch (Exception e)
			{
				Debug.LogError(e.Message);
			}

			if (string.IsNullOrEmpty(message))
			{
				EtceteraBridge.CallAppleAlert("Error", "Validation was not possible right now. Please try again later.", new AppleAlertButtonData("OK"));
				EndUsage();
			}
			else if (string.Equals(message.Trim(), "{\"message\":\"Invalid Code\",\"status\":\"not_acceptable\"}".Trim(), StringComparison.OrdinalIgnoreCase))
			{
				EtceteraBridge.CallAppleAlert("Error", "The code you have sent is invalid", new AppleAlertButtonData("OK"));
				EndUsage();
			}
			else if (string.Equals(message.Trim(), "{\"message\":\"Valid Code\",\"status\":\"ok\"}".Trim(), StringComparison.OrdinalIgnoreCase))
			{
				// EndUsage is not called here. HandleProductPurchased calls it once the purchase
				// reports its result.
				StorekitBridge.PurchaseProduct(
					InAppPurchaseDataHolder.Identifiers.FreeSeasonPass,
					HandleProductPurchased
				);
			}
			else
			{
				EtceteraBridge.CallAppleAlert("Error", "Validation was not possible right now. Please try again later.", new AppleAlertButtonData("OK"));
				EndUsage();
			}
		}
		else
		{
			Debug.LogError("[RedemptionCodesManager] Ran into the following www error: " + www.error);
			EtceteraBridge.CallAppleAlert("Error", "Validation was not possible right now. Please try again later.", new AppleAlertButtonData("OK"));
			EndUsage();
		}
	}

	private static void HandleProductPurchased(bool purchaseSuccessful)
	{
		if (purchaseSuccessful)
		{
			// The packet is built synchronously from appRSAParameters, so it is complete before
			// EndUsage clears the key. The returned request is not awaited.
			SendCodePacket("http://codes.redeemserver.example/api/invalidate_code", currentCode);
		}
		EndUsage();
	}

	private static WWW SendCodePacket(string url, string code)
	{
		// The code holds only letters and digits, so it can be inserted into the JSON without
		// escaping. This inner JSON is encrypted with the server's public key using PKCS#1 v1.5
		// and then base64-encoded.
		string codeString = "{\"api_key\": \"YOUR_API_KEY\", \"code\": \"" + code + "\"}";
		string codeJsonValue = "\"" + Convert.ToBase64String(serverRSA.Encrypt(Encoding.UTF8.GetBytes(codeString), false)) + "\"";
		// The outer body carries the encrypted payload and the app's public key as base64, so the
		// server can encrypt its reply to this attempt.
		string jsonString = "{\"private\": " + codeJsonValue + ", \"rsa_key\": {\"modulus\": \"" + Convert.ToBase64String(appRSAParameters.Modulus) + "\", \"exponent\": \"" + Convert.ToBase64String(appRSAParameters.Exponent) + "\"} }";

		Dictionary<string, string> headers = new Dictionary<string, string>();
		headers["Content-Type"] = "application/json";

		return new WWW(url, System.Text.Encoding.UTF8.GetBytes(jsonString), headers);
	}
}
