using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Opens and closes the asset bundles of the downloaded products: on Android from the product's
/// mounted .obb file, on iOS from the product's download folder. Other platforms have no
/// downloaded products, so no bundle loads there.
/// </summary>
public static class PlatformIndependentDLCManager
{
	private static Dictionary<string, AssetBundle> s_loadedBundles = new Dictionary<string, AssetBundle>();

	/// <summary>
	/// True when the bundle is open, false when the product holds no such file.
	/// </summary>
	public static bool LoadAssetBundle(Products product, string name)
	{
		string key = product + "/" + name;
		if (s_loadedBundles.ContainsKey(key))
		{
			return true;
		}
		IEnumerable<string> files;
		if (Application.platform == RuntimePlatform.Android)
		{
			files = AndroidDLCLoader.GetFilesInBundle(product);
		}
		else if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			files = StorekitBridge.GetFilesInDirectory(PlatformIndependentStoreManager.GetStorekitIdentifier(product));
		}
		else
		{
			files = new string[0];
		}
		foreach (string file in files)
		{
			if (Path.GetFileName(file) == name)
			{
				AssetBundle bundle = AssetBundle.LoadFromFile(file);
				if (bundle != null)
				{
					s_loadedBundles[key] = bundle;
					return true;
				}
			}
		}
		return false;
	}

	public static void UnloadAssetBundle(Products product, string name)
	{
		string key = product + "/" + name;
		AssetBundle bundle;
		if (s_loadedBundles.TryGetValue(key, out bundle))
		{
			bundle.Unload(false);
			s_loadedBundles.Remove(key);
		}
	}
}
