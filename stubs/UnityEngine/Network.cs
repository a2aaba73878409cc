// Stand-in for UnityEngine.Network (the old networking): never connected; calls do nothing.
namespace UnityEngine
{
	public sealed class Network
	{
		private static readonly NetworkPlayer[] s_NoConnections = new NetworkPlayer[0];

		private Network()
		{
		}

		public static bool isClient
		{
			get { return false; }
		}

		public static bool isServer
		{
			get { return false; }
		}

		public static NetworkPlayer[] connections
		{
			get { return s_NoConnections; }
		}

		public static NetworkPlayer player
		{
			get { return new NetworkPlayer(); }
		}

		public static bool HavePublicAddress()
		{
			return false;
		}

		public static NetworkConnectionError InitializeServer(int connections, int listenPort, bool useNat)
		{
			return NetworkConnectionError.NoError;
		}

		/// <summary>
		/// Connect returns NoError here though no connection is ever opened and isClient stays
		/// false, unlike Unity, where it starts connecting to the server.
		/// </summary>
		public static NetworkConnectionError Connect(string IP, int remotePort)
		{
			return NetworkConnectionError.NoError;
		}

		public static void CloseConnection(NetworkPlayer target, bool sendDisconnectionNotification)
		{
		}
	}
}
