// Stand-in for UnityEngine.AnimationState: one clip of an Animation; its time runs with the game clock while enabled.
namespace UnityEngine
{
	public sealed class AnimationState
	{
		readonly AnimationClip m_Clip;
		readonly string m_Name;
		float m_Time;
		float m_Stamp;
		float m_Speed = 1f;
		bool m_Enabled;

		internal AnimationState(AnimationClip clip, string name)
		{
			m_Clip = clip;
			m_Name = name;
			wrapMode = clip != null ? clip.wrapMode : WrapMode.Default;
		}

		public AnimationClip clip
		{
			get { return m_Clip; }
		}

		public string name
		{
			get { return m_Name; }
		}

		public float length
		{
			get { return m_Clip != null ? m_Clip.length : 0f; }
		}

		public WrapMode wrapMode { get; set; }

		public float weight { get; set; }

		public float speed
		{
			get { return m_Speed; }
			set { Advance(); m_Speed = value; }
		}

		public bool enabled
		{
			get { Advance(); return m_Enabled; }
			set { Advance(); m_Enabled = value; }
		}

		public float time
		{
			get { Advance(); return m_Time; }
			set { Advance(); m_Time = value; }
		}

		public float normalizedTime
		{
			get { float l = length; return l > 0f ? time / l : 0f; }
			set { time = value * length; }
		}

		/// Moves time on by the game time since the last look; a clip that does not loop stops at its end and rewinds.
		void Advance()
		{
			float now = Time.time;
			if (m_Enabled && m_Speed != 0f)
			{
				m_Time += (now - m_Stamp) * m_Speed;
				if (wrapMode != WrapMode.Loop && (m_Speed > 0f ? m_Time >= length : m_Time <= 0f))
				{
					m_Time = 0f;
					m_Enabled = false;
				}
			}
			m_Stamp = now;
		}
	}
}
