// Stand-in for UnityEngine.NetworkView (the old networking): never connected, so remote calls go nowhere.
namespace UnityEngine
{
	public class NetworkView : Behaviour
	{
		public void RPC(string name, RPCMode mode, params object[] args)
		{
		}
	}
}
