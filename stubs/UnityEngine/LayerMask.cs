// Stand-in for UnityEngine.LayerMask: a bit mask of layers, with a plain table of layer names.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct LayerMask
	{
		private const int kLayerCount = 32;
		private const int kFirstUserLayer = 8;

		private static readonly string[] s_Names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" };
		private static readonly List<string> s_Layers = new List<string>(s_Names);

		[SerializeField] private int m_Mask;

		public int value
		{
			get { return m_Mask; }
			set { m_Mask = value; }
		}

		public static implicit operator int(LayerMask mask)
		{
			return mask.m_Mask;
		}

		public static implicit operator LayerMask(int intVal)
		{
			LayerMask mask;
			mask.m_Mask = intVal;
			return mask;
		}

		// A name met for the first time gets the next free user layer, so indices stay stable for a run.
		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName))
			{
				return -1;
			}
			lock (s_Layers)
			{
				int index = s_Layers.IndexOf(layerName);
				if (index >= 0)
				{
					return index;
				}
				while (s_Layers.Count < kFirstUserLayer)
				{
					s_Layers.Add(null);
				}
				if (s_Layers.Count >= kLayerCount)
				{
					return -1;
				}
				s_Layers.Add(layerName);
				return s_Layers.Count - 1;
			}
		}
	}
}
