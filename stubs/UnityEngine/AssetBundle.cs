// Stand-in for UnityEngine.AssetBundle: a bundle file opened from disk; like Resources, it gives no assets but text, and a bundle holds none.
using System.IO;

namespace UnityEngine
{
	public class AssetBundle : Object
	{
		/// Null when the file is not there.
		public static AssetBundle LoadFromFile(string path)
		{
			if (!File.Exists(path))
				return null;
			AssetBundle bundle = new AssetBundle();
			bundle.name = Path.GetFileName(path);
			return bundle;
		}

		public Object LoadAsset(string name)
		{
			return null;
		}

		public void Unload(bool unloadAllLoadedObjects)
		{
			Destroy(this);
		}
	}
}
