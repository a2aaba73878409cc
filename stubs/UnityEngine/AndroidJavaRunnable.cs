// Stand-in for UnityEngine.AndroidJavaRunnable: a callback handed to Java as a Runnable.
namespace UnityEngine
{
	public delegate void AndroidJavaRunnable();
}
