// Stand-in for UnityEngine.KeyCode: the keyboard keys the game binds, with Unity's values.
namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0,
		A = 97,
		D = 100,
		S = 115,
		W = 119,
		UpArrow = 273,
		DownArrow = 274,
		RightArrow = 275,
		LeftArrow = 276
	}
}
