// Stand-in for UnityEngine.Animator: keeps parameters, layers' current states and settings; plays no motion.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		static uint[] s_Crc;

		Dictionary<int, float> m_Floats = new Dictionary<int, float>();
		Dictionary<int, int> m_Integers = new Dictionary<int, int>();
		Dictionary<int, bool> m_Bools = new Dictionary<int, bool>();
		List<AnimatorStateInfo> m_Layers = new List<AnimatorStateInfo> { new AnimatorStateInfo(0, 0f) };

		public float speed { get; set; } = 1f;

		public bool applyRootMotion { get; set; }

		public RuntimeAnimatorController runtimeAnimatorController { get; set; }

		public Avatar avatar { get; set; }

		public AnimatorCullingMode cullingMode { get; set; }

		public AnimatorUpdateMode updateMode { get; set; }

		public int layerCount
		{
			get { return m_Layers.Count; }
		}

		public bool isMatchingTarget
		{
			get { return false; }
		}

		public Vector3 deltaPosition
		{
			get { return Vector3.zero; }
		}

		public Quaternion deltaRotation
		{
			get { return Quaternion.identity; }
		}

		public float pivotWeight
		{
			get { return 0.5f; }
		}

		public Vector3 targetPosition
		{
			get { return transform.position; }
		}

		// A copy starts with its own parameters and states, as a fresh instance does.
		internal override void ResetCopy()
		{
			base.ResetCopy();
			m_Floats = new Dictionary<int, float>();
			m_Integers = new Dictionary<int, int>();
			m_Bools = new Dictionary<int, bool>();
			m_Layers = new List<AnimatorStateInfo> { new AnimatorStateInfo(0, 0f) };
		}

		/// CRC-32 of the name, so a name always gives the same id.
		public static int StringToHash(string name)
		{
			if (s_Crc == null)
			{
				uint[] table = new uint[256];
				for (uint n = 0; n < 256; n++)
				{
					uint c = n;
					for (int k = 0; k < 8; k++)
						c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
					table[n] = c;
				}
				s_Crc = table;
			}
			uint crc = 0xFFFFFFFFu;
			foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name ?? ""))
				crc = s_Crc[(crc ^ b) & 0xFF] ^ (crc >> 8);
			return (int)~crc;
		}

		public void SetFloat(string name, float value)
		{
			SetFloat(StringToHash(name), value);
		}

		public void SetFloat(int id, float value)
		{
			m_Floats[id] = value;
		}

		public void SetFloat(int id, float value, float dampTime, float deltaTime)
		{
			float current = GetFloat(id);
			float t = dampTime > 0f ? Mathf.Clamp01(deltaTime / dampTime) : 1f;
			m_Floats[id] = current + (value - current) * t;
		}

		public float GetFloat(string name)
		{
			return GetFloat(StringToHash(name));
		}

		public float GetFloat(int id)
		{
			float value;
			m_Floats.TryGetValue(id, out value);
			return value;
		}

		public void SetInteger(string name, int value)
		{
			SetInteger(StringToHash(name), value);
		}

		public void SetInteger(int id, int value)
		{
			m_Integers[id] = value;
		}

		public int GetInteger(string name)
		{
			return GetInteger(StringToHash(name));
		}

		public int GetInteger(int id)
		{
			int value;
			m_Integers.TryGetValue(id, out value);
			return value;
		}

		public void SetBool(string name, bool value)
		{
			SetBool(StringToHash(name), value);
		}

		public void SetBool(int id, bool value)
		{
			m_Bools[id] = value;
		}

		public bool GetBool(string name)
		{
			return GetBool(StringToHash(name));
		}

		public bool GetBool(int id)
		{
			bool value;
			m_Bools.TryGetValue(id, out value);
			return value;
		}

		/// <summary>
		/// The trigger is kept as a bool that stays true until ResetTrigger, since no transition
		/// here consumes it as Unity's transitions do.
		/// </summary>
		public void SetTrigger(string name)
		{
			SetBool(StringToHash(name), true);
		}

		public void SetTrigger(int id)
		{
			SetBool(id, true);
		}

		public void ResetTrigger(string name)
		{
			SetBool(StringToHash(name), false);
		}

		public void ResetTrigger(int id)
		{
			SetBool(id, false);
		}

		public bool IsParameterControlledByCurve(int id)
		{
			return false;
		}

		public void Play(string stateName)
		{
			Play(StringToHash(stateName), -1, float.NegativeInfinity);
		}

		public void Play(int stateNameHash)
		{
			Play(stateNameHash, -1, float.NegativeInfinity);
		}

		public void Play(int stateNameHash, int layer)
		{
			Play(stateNameHash, layer, float.NegativeInfinity);
		}

		/// <summary>
		/// Any hash is accepted, and a layer past the end is added on demand, where Unity warns of
		/// an unknown state and keeps the layers its controller defines; a layer of -1 simply means
		/// layer 0 here.
		/// </summary>
		public void Play(int stateNameHash, int layer, float normalizedTime)
		{
			int index = layer < 0 ? 0 : layer;
			while (m_Layers.Count <= index)
				m_Layers.Add(new AnimatorStateInfo(0, 0f));
			float time = float.IsInfinity(normalizedTime) || float.IsNaN(normalizedTime) ? 0f : normalizedTime;
			m_Layers[index] = new AnimatorStateInfo(stateNameHash, time);
		}

		/// <summary>
		/// Jumps to the state at once and ignores transitionDuration, where Unity blends into it
		/// over that time.
		/// </summary>
		public void CrossFade(int stateNameHash, float transitionDuration, int layer, float normalizedTime)
		{
			Play(stateNameHash, layer, normalizedTime);
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			return layerIndex >= 0 && layerIndex < m_Layers.Count ? m_Layers[layerIndex] : default(AnimatorStateInfo);
		}

		public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex)
		{
			return default(AnimatorStateInfo);
		}

		public bool IsInTransition(int layerIndex)
		{
			return false;
		}

		/// <summary>
		/// Does nothing here, where Unity's Animator.Update evaluates the animator by deltaTime.
		/// </summary>
		public void Update(float deltaTime)
		{
		}

		/// <summary>
		/// Null here, where Unity returns the bone's transform on a humanoid rig.
		/// </summary>
		public Transform GetBoneTransform(HumanBodyBones humanBoneId)
		{
			return null;
		}

		public void MatchTarget(Vector3 matchPosition, Quaternion matchRotation, AvatarTarget targetBodyPart, MatchTargetWeightMask weightMask, float startNormalizedTime, float targetNormalizedTime)
		{
		}

		public void InterruptMatchTarget()
		{
		}

		public void InterruptMatchTarget(bool completeMatch)
		{
		}

		public void SetTarget(AvatarTarget targetIndex, float targetNormalizedTime)
		{
		}

		public void SetIKPositionWeight(AvatarIKGoal goal, float value)
		{
		}

		public void SetIKPosition(AvatarIKGoal goal, Vector3 goalPosition)
		{
		}

		public void SetLookAtPosition(Vector3 lookAtPosition)
		{
		}

		public void SetLookAtWeight(float weight)
		{
		}
	}
}
