// Stand-in for UnityEngine.Resources: loads text assets from the Resources folder beside the program; other assets (prefabs, textures...) load as null unless the host has added one (EngineLoop.AddResource).
using System;
using System.IO;

namespace UnityEngine
{
	public static class Resources
	{
		// Unity drops the extension from a resource path, so these are tried in turn.
		private static readonly string[] s_TextExtensions = { ".txt", ".bytes", ".xml", ".json", ".csv", "" };

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			Object asset;
			if (path != null && EngineLoop.s_Resources.TryGetValue(path, out asset) && systemTypeInstance.IsInstanceOfType(asset))
			{
				return asset;
			}
			if (string.IsNullOrEmpty(path) || !systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
			{
				return null;
			}
			string basePath = Path.Combine(AppContext.BaseDirectory, "Resources", path);
			foreach (string extension in s_TextExtensions)
			{
				string file = basePath + extension;
				if (File.Exists(file))
				{
					return new TextAsset(Path.GetFileName(path), File.ReadAllBytes(file));
				}
			}
			return null;
		}

		public static T Load<T>(string path) where T : Object
		{
			return Load(path, typeof(T)) as T;
		}

		public static void UnloadAsset(Object assetToUnload)
		{
		}

		// Nothing is held, so the operation is done at once.
		public static AsyncOperation UnloadUnusedAssets()
		{
			return new AsyncOperation(true);
		}
	}
}
