// Stand-in for UnityEngine.YieldInstruction: what a coroutine yields to wait on the engine.
namespace UnityEngine
{
	public class YieldInstruction
	{
		/// While true, a coroutine that yielded this stays suspended (checked once a frame, after Update).
		internal virtual bool KeepWaiting
		{
			get { return false; }
		}
	}
}
