// Stand-in for UnityEngine.Events.UnityAction: the listener delegate of a UnityEvent.
namespace UnityEngine.Events
{
	public delegate void UnityAction();
}
