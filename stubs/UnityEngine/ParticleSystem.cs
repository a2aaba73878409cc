// Stand-in for UnityEngine.ParticleSystem: keeps the system's settings; nothing is emitted or drawn, so it never plays.
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		private bool m_Loop = true;
		private bool m_EnableEmission = true;
		private float m_PlaybackSpeed = 1f;
		private Color m_StartColor = Color.white;
		private float m_StartSize = 1f;

		public bool loop
		{
			get { return m_Loop; }
			set { m_Loop = value; }
		}

		public bool enableEmission
		{
			get { return m_EnableEmission; }
			set { m_EnableEmission = value; }
		}

		public float playbackSpeed
		{
			get { return m_PlaybackSpeed; }
			set { m_PlaybackSpeed = value; }
		}

		public Color startColor
		{
			get { return m_StartColor; }
			set { m_StartColor = value; }
		}

		public float startSize
		{
			get { return m_StartSize; }
			set { m_StartSize = value; }
		}

		public float time
		{
			get { return 0f; }
		}

		public bool isPlaying
		{
			get { return false; }
		}

		/// <summary>
		/// Play does nothing here, so isPlaying stays false and time stays 0, unlike Unity, where
		/// Play starts the system playing.
		/// </summary>
		public void Play()
		{
		}

		public void Stop()
		{
		}

		public void Clear()
		{
		}
	}
}
