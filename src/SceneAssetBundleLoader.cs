/*
 * Tracks which asset bundles are loaded for the current and next scene, loading the next scene's
 * bundles before a transition and unloading the rest after it. A caller first passes the target
 * scene name to LoadAssetsForSceneTransition, which records that scene's required set and loads
 * every bundle not already in the loaded list. After the level loads, OnLevelWasLoaded promotes
 * that set to current and unloads each loaded bundle outside it. The scene-to-bundles table starts
 * empty and is filled only through AddEntry.
 */
using System.Collections.Generic;

public class SceneAssetBundleLoader
{
	public struct AssetBundleIdentifier
	{
		public Products product;

		public string name;

		public AssetBundleIdentifier(string initialName, Products initialProduct)
		{
			name = initialName;
			product = initialProduct;
		}
	}

	private static readonly SceneAssetBundleLoader _instance = new SceneAssetBundleLoader();

	private readonly Dictionary<string, AssetBundleIdentifier[]> _requiredAssetBundles;

	private static readonly AssetBundleIdentifier[] NO_SCENES_REQUIRED = new AssetBundleIdentifier[0];

	private AssetBundleIdentifier[] _currentSceneRequired = NO_SCENES_REQUIRED;

	private AssetBundleIdentifier[] _nextSceneRequired = NO_SCENES_REQUIRED;

	private readonly List<AssetBundleIdentifier> _loadedAssetBundles = new List<AssetBundleIdentifier>(4);

	public static SceneAssetBundleLoader Instance
	{
		get
		{
			return _instance;
		}
	}

	public SceneAssetBundleLoader()
	{
		_requiredAssetBundles = new Dictionary<string, AssetBundleIdentifier[]>(0);
	}

	private void AddEntry(string sceneName, Products product)
	{
		// Dictionary.Add throws if the same scene name is registered twice.
		_requiredAssetBundles.Add(sceneName, GenerateRequiredAssetBundleIdentifiers(sceneName, product));
	}

	/// <summary>
	/// For scene "Forest" and product P this yields "Forest.unity3d" and "Resources.unity3d", both
	/// under P, so a shared Resources bundle stays loaded across scenes that list it for the same
	/// product.
	/// </summary>
	private AssetBundleIdentifier[] GenerateRequiredAssetBundleIdentifiers(string sceneName, Products product)
	{
		return new AssetBundleIdentifier[2]
		{
			new AssetBundleIdentifier(sceneName + ".unity3d", product),
			new AssetBundleIdentifier("Resources.unity3d", product)
		};
	}

	public bool LoadAssetsForSceneTransition(string targetScene)
	{
		return LoadAssetsForTransition(GetRequiredAssetBundles(targetScene));
	}

	private AssetBundleIdentifier[] GetRequiredAssetBundles(string targetScene)
	{
		// Unknown scenes need no bundles, so the load reports success and the later unload step
		// drops every loaded bundle.
		if (!_requiredAssetBundles.TryGetValue(targetScene, out var value))
		{
			value = NO_SCENES_REQUIRED;
		}
		return value;
	}

	private bool LoadAssetsForTransition(AssetBundleIdentifier[] nextSceneRequiredBundles)
	{
		_nextSceneRequired = nextSceneRequiredBundles;
		bool allLoaded = true;
		// Loading stops at the first failure and returns false, and bundles loaded earlier in the
		// same call stay in the loaded list. Contains compares the structs field by field, so a
		// matching name and product counts as already loaded.
		for (int i = 0; i < _nextSceneRequired.Length && allLoaded; i++)
		{
			if (!_loadedAssetBundles.Contains(_nextSceneRequired[i]))
			{
				if (PlatformIndependentDLCManager.LoadAssetBundle(_nextSceneRequired[i].product, _nextSceneRequired[i].name))
				{
					_loadedAssetBundles.Add(_nextSceneRequired[i]);
				}
				else
				{
					allLoaded = false;
				}
			}
		}
		return allLoaded;
	}

	public void OnLevelWasLoaded()
	{
		_currentSceneRequired = _nextSceneRequired;
		_nextSceneRequired = null;
		UnloadUnneededBundles();
	}

	private void UnloadUnneededBundles()
	{
		// Walks backwards so RemoveAt does not shift entries that are still to be visited.
		for (int num = _loadedAssetBundles.Count - 1; num >= 0; num--)
		{
			if (!CamoArrayUtil.Contains(_currentSceneRequired, _loadedAssetBundles[num]))
			{
				PlatformIndependentDLCManager.UnloadAssetBundle(_loadedAssetBundles[num].product, _loadedAssetBundles[num].name);
				_loadedAssetBundles.RemoveAt(num);
			}
		}
	}
}
