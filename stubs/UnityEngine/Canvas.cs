// Stand-in for UnityEngine.Canvas: the root of a UI tree and the camera it is drawn for (nothing is drawn).
namespace UnityEngine
{
	public sealed class Canvas : Behaviour
	{
		public Camera worldCamera { get; set; }
	}
}
