// Stand-in for UnityEngine.AudioReverbFilter: a reverb filter's preset; no audio device, so nothing is filtered.
namespace UnityEngine
{
	public sealed class AudioReverbFilter : Behaviour
	{
		private AudioReverbPreset m_ReverbPreset = AudioReverbPreset.User;

		public AudioReverbPreset reverbPreset
		{
			get { return m_ReverbPreset; }
			set { m_ReverbPreset = value; }
		}
	}
}
