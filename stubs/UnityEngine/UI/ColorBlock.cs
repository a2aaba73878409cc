// Stand-in for UnityEngine.UI.ColorBlock: the tints of a selectable UI element per state.
using System;

namespace UnityEngine.UI
{
	[Serializable]
	public struct ColorBlock
	{
		public Color normalColor;
		public Color pressedColor;

		public static ColorBlock defaultColorBlock
		{
			get
			{
				ColorBlock block;
				block.normalColor = Color.white;
				block.pressedColor = new Color(0.78f, 0.78f, 0.78f, 1f);
				return block;
			}
		}
	}
}
