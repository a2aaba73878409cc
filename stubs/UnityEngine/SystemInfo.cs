// Stand-in for UnityEngine.SystemInfo: fixed values describing a plain desktop machine.
namespace UnityEngine
{
	public static class SystemInfo
	{
		public static string deviceModel
		{
			get { return "PC"; }
		}

		public static string deviceUniqueIdentifier
		{
			get { return "00000000000000000000000000000000"; }
		}

		public static string operatingSystem
		{
			// This name is the same on every host, unlike Unity, which reports the actual
			// operating system.
			get { return "Linux"; }
		}

		public static int systemMemorySize
		{
			get { return 8192; }
		}

		public static int graphicsMemorySize
		{
			get { return 2048; }
		}

		public static string graphicsDeviceName
		{
			get { return "Null Device"; }
		}

		public static string graphicsDeviceVersion
		{
			get { return "Null 1.0"; }
		}

		public static int graphicsDeviceID
		{
			get { return 0; }
		}

		public static int graphicsDeviceVendorID
		{
			get { return 0; }
		}
	}
}
