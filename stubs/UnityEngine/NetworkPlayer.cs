// Stand-in for UnityEngine.NetworkPlayer: a peer of the old networking; only the local one exists.
namespace UnityEngine
{
	public struct NetworkPlayer
	{
		public string ipAddress
		{
			get { return "127.0.0.1"; }
		}
	}
}
