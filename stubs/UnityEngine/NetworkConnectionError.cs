// Stand-in for UnityEngine.NetworkConnectionError: the result of a connect or server start.
namespace UnityEngine
{
	public enum NetworkConnectionError
	{
		NoError = 0,
		ConnectionFailed = 15
	}
}
