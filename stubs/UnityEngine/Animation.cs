// Stand-in for UnityEngine.Animation: the legacy player of named clips; keeps each clip's AnimationState.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animation : Behaviour
	{
		[SerializeField] AnimationClip m_Clip;
		[SerializeField] bool m_PlayAutomatically = true;
		List<AnimationState> m_States = new List<AnimationState>();

		public bool playAutomatically
		{
			get { return m_PlayAutomatically; }
			set { m_PlayAutomatically = value; }
		}

		public AnimationClip clip
		{
			get { return m_Clip; }
			set
			{
				m_Clip = value;
				if (value != null && this[value.name] == null)
					AddClip(value, value.name);
			}
		}

		public AnimationState this[string name]
		{
			get
			{
				if (m_States.Count == 0 && m_Clip != null)
					m_States.Add(new AnimationState(m_Clip, m_Clip.name));
				foreach (AnimationState state in m_States)
				{
					if (state.name == name)
						return state;
				}
				return null;
			}
		}

		public bool isPlaying
		{
			get
			{
				foreach (AnimationState state in m_States)
				{
					if (state.enabled)
						return true;
				}
				return false;
			}
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			AnimationState old = this[newName];
			if (old != null)
				m_States.Remove(old);
			m_States.Add(new AnimationState(clip, newName));
		}

		public bool IsPlaying(string name)
		{
			AnimationState state = this[name];
			return state != null && state.enabled;
		}

		public bool Play()
		{
			return m_Clip != null && Play(m_Clip.name);
		}

		/// Plays the named clip from where its time is and stops the others.
		public bool Play(string animation)
		{
			AnimationState state = this[animation];
			if (state == null)
				return false;
			foreach (AnimationState other in m_States)
			{
				if (other != state && other.enabled)
				{
					other.enabled = false;
					other.time = 0f;
				}
			}
			state.enabled = true;
			state.weight = 1f;
			return true;
		}

		public void Stop()
		{
			foreach (AnimationState state in m_States)
			{
				state.enabled = false;
				state.time = 0f;
			}
		}

		public void Rewind()
		{
			foreach (AnimationState state in m_States)
				state.time = 0f;
		}

		/// <summary>
		/// Does nothing here, where Unity's Sample applies the current state of every enabled clip
		/// to the object at once.
		/// </summary>
		public void Sample()
		{
		}

		// A copy gets fresh states for the same clips.
		internal override void ResetCopy()
		{
			base.ResetCopy();
			List<AnimationState> states = new List<AnimationState>();
			foreach (AnimationState state in m_States)
				states.Add(new AnimationState(state.clip, state.name));
			m_States = states;
		}
	}
}
