// Stand-in for UnityEngine.AsyncOperation: a load that finishes over frames; a coroutine may yield it.
namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction
	{
		internal AsyncOperation(bool isDone)
		{
			this.isDone = isDone;
			progress = isDone ? 1f : 0f;
		}

		public bool isDone { get; internal set; }
		public float progress { get; internal set; }
		public int priority { get; set; }

		// While false, a scene load stops at 0.9 progress and is not activated.
		public bool allowSceneActivation { get; set; } = true;

		internal override bool KeepWaiting
		{
			get { return !isDone; }
		}
	}
}
