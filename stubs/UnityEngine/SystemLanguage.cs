// Stand-in for UnityEngine.SystemLanguage: the device's language.
namespace UnityEngine
{
	public enum SystemLanguage
	{
		English = 10,
		French = 14,
		German = 15,
		Portuguese = 28,
		Russian = 30,
		Spanish = 34,
		Unknown = 42
	}
}
