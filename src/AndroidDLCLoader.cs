using System;
using System.Collections.Generic;
using System.IO;
using ObbUtil;
using UnityEngine;

/// <summary>
/// Opens a product's downloaded .obb file through ObbMounter and reads the files and asset bundles
/// in it.
/// </summary>
public static class AndroidDLCLoader
{
	private static Dictionary<Products, string> s_mountedPaths = new Dictionary<Products, string>();
	private static Dictionary<string, AssetBundle> s_bundles = new Dictionary<string, AssetBundle>();

	/// <summary>
	/// The callback gets true once the product's file is mounted, false when it is missing or the
	/// mount fails.
	/// </summary>
	public static void OpenOBB(Products product, Action<bool> completionCallback)
	{
		string obbPath = DLCDownloader.GetProductPath(product);
		if (ObbMounter.Instance.IsObbMounted(obbPath))
		{
			s_mountedPaths[product] = ObbMounter.Instance.GetMountedObbPath(obbPath);
			if (completionCallback != null)
			{
				completionCallback(true);
			}
			return;
		}
		bool started = File.Exists(obbPath) && ObbMounter.Instance.MountObb(obbPath, null, (path, state) =>
		{
			bool mounted = state == ObbMounter.MOUNTED;
			if (mounted)
			{
				s_mountedPaths[product] = ObbMounter.Instance.GetMountedObbPath(path);
			}
			if (completionCallback != null)
			{
				completionCallback(mounted);
			}
		});
		if (!started && completionCallback != null)
		{
			completionCallback(false);
		}
	}

	/// <summary>
	/// Every file in the mounted product, with full paths; none before OpenOBB has mounted it.
	/// </summary>
	public static string[] GetFilesInBundle(Products product)
	{
		string root;
		if (!s_mountedPaths.TryGetValue(product, out root) || string.IsNullOrEmpty(root) || !Directory.Exists(root))
		{
			return new string[0];
		}
		return Directory.GetFiles(root, "*", SearchOption.AllDirectories);
	}

	/// <summary>
	/// Looks the asset up in each asset bundle (.unity3d) of the mounted product.
	/// </summary>
	public static UnityEngine.Object LoadResource(Products product, string assetName)
	{
		foreach (string file in GetFilesInBundle(product))
		{
			if (Path.GetExtension(file) != ".unity3d")
			{
				continue;
			}
			AssetBundle bundle;
			if (!s_bundles.TryGetValue(file, out bundle))
			{
				bundle = AssetBundle.LoadFromFile(file);
				s_bundles[file] = bundle;
			}
			UnityEngine.Object asset = bundle != null ? bundle.LoadAsset(assetName) : null;
			if (asset != null)
			{
				return asset;
			}
		}
		return null;
	}
}
