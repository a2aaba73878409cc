// Stand-in for UnityEngine.RPCMode: the receivers of a remote procedure call.
namespace UnityEngine
{
	public enum RPCMode
	{
		Server = 0,
		Others = 1,
		OthersBuffered = 5,
		All = 2,
		AllBuffered = 6
	}
}
