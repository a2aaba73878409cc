// Stand-in for UnityEngine.AudioListener: the ears of the scene; no audio device, so nothing is heard.
namespace UnityEngine
{
	public sealed class AudioListener : Behaviour
	{
	}
}
