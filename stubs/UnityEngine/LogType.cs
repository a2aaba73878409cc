// Stand-in for UnityEngine.LogType: kinds of log message.
namespace UnityEngine
{
	public enum LogType
	{
		Error,
		Assert,
		Warning,
		Log,
		Exception
	}
}
