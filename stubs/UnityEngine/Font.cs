// Stand-in for UnityEngine.Font: a font asset (no glyphs are drawn).
namespace UnityEngine
{
	public class Font : Object
	{
	}
}
