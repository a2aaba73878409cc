// Stand-in for UnityEngine.Events.UnityAction<T0>: the one-argument listener delegate of a UnityEvent<T0>.
namespace UnityEngine.Events
{
	public delegate void UnityAction<T0>(T0 arg0);
}
