using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Fetches the chapter and making-of content of the Android build, one .obb file a product, from
/// ServerURL into persistentDataPath/DLC. Beside each file a .version file keeps the game version
/// it was fetched for.
/// </summary>
public static class DLCDownloader
{
	public static event Action<Products, string> DLCDownloadFailed;

	/// <summary>
	/// Where the .obb files are fetched from (http://, https:// or file://); empty when there is
	/// no content server, and then every download fails.
	/// </summary>
	public static string ServerURL = string.Empty;

	private static Dictionary<Products, WWW> s_downloads = new Dictionary<Products, WWW>();
	private static MonoBehaviour s_coroutineSurrogate;

	public static string GetProductPath(Products product)
	{
		return Path.Combine(Path.Combine(Application.persistentDataPath, "DLC"), product.ToString() + ".obb");
	}

	private static string GetVersionPath(Products product)
	{
		return Path.ChangeExtension(GetProductPath(product), ".version");
	}

	/// <summary>
	/// The season pass and the full game are rights only; the chapters and making-of parts have
	/// content to fetch.
	/// </summary>
	public static bool HasDownload(Products product)
	{
		return product != Products.SeasonPass && product != Products.FullGame;
	}

	public static bool IsDownloading(Products product)
	{
		return s_downloads.ContainsKey(product);
	}

	public static bool IsProductDownloaded(Products product)
	{
		return !IsDownloading(product) && File.Exists(GetProductPath(product));
	}

	/// <summary>
	/// Content fetched for another major version of the game can't be loaded by this one.
	/// </summary>
	public static bool IsDownloadedVersionIncorrect(Products product)
	{
		return MajorVersion(GetDownloadedVersion(product)) != MajorVersion(Application.version);
	}

	public static bool IsProductUpToDate(Products product)
	{
		return GetDownloadedVersion(product) == Application.version;
	}

	private static string GetDownloadedVersion(Products product)
	{
		string path = GetVersionPath(product);
		return File.Exists(path) ? File.ReadAllText(path).Trim() : string.Empty;
	}

	private static string MajorVersion(string version)
	{
		int dot = version.IndexOf('.');
		return dot < 0 ? version : version.Substring(0, dot);
	}

	public static void DownloadProduct(Products product)
	{
		if (!HasDownload(product) || IsDownloading(product))
		{
			return;
		}
		if (string.IsNullOrEmpty(ServerURL))
		{
			RaiseDownloadFailed(product, "no content server");
			return;
		}
		if (s_coroutineSurrogate == null)
		{
			s_coroutineSurrogate = new GameObject("DLCDownloader Coroutine Surrogate").AddComponent<EmptyScript>();
			GameObject.DontDestroyOnLoad(s_coroutineSurrogate.gameObject);
		}
		WWW www = new WWW(ServerURL.TrimEnd('/') + "/" + product.ToString() + ".obb");
		s_downloads[product] = www;
		s_coroutineSurrogate.StartCoroutine(Download(product, www));
	}

	public static void RedownloadProduct(Products product)
	{
		DeleteProductFiles(product);
		DownloadProduct(product);
	}

	private static IEnumerator Download(Products product, WWW www)
	{
		yield return www;
		WWW current;
		// A cancelled download is dropped when it ends.
		if (!s_downloads.TryGetValue(product, out current) || current != www)
		{
			yield break;
		}
		s_downloads.Remove(product);
		if (!string.IsNullOrEmpty(www.error))
		{
			RaiseDownloadFailed(product, www.error);
			yield break;
		}
		Directory.CreateDirectory(Path.GetDirectoryName(GetProductPath(product)));
		File.WriteAllBytes(GetProductPath(product), www.bytes);
		File.WriteAllText(GetVersionPath(product), Application.version);
	}

	private static void RaiseDownloadFailed(Products product, string code)
	{
		if (DLCDownloadFailed != null)
		{
			DLCDownloadFailed(product, code);
		}
	}

	/// <summary>
	/// 0 to 1 while downloading, 1 once downloaded, else 0.
	/// </summary>
	public static float GetDownloadProgress(Products product)
	{
		WWW www;
		if (s_downloads.TryGetValue(product, out www))
		{
			return www.progress;
		}
		return IsProductDownloaded(product) ? 1f : 0f;
	}

	public static void CancelDownload(Products product)
	{
		s_downloads.Remove(product);
	}

	/// <summary>
	/// Files being downloaded are left alone.
	/// </summary>
	public static void DeleteProductFiles(Products product)
	{
		if (IsDownloading(product))
		{
			return;
		}
		File.Delete(GetProductPath(product));
		File.Delete(GetVersionPath(product));
	}

	/// <summary>
	/// The size in megabytes of the downloaded file; -1 when it is not on the device, since the
	/// size on the server is not known before the download.
	/// </summary>
	public static float GetProductSize(Products product)
	{
		return IsProductDownloaded(product) ? new FileInfo(GetProductPath(product)).Length / 1048576f : -1f;
	}
}
