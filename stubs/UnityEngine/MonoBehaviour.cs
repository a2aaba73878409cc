// Stand-in for UnityEngine.MonoBehaviour: script lifecycle messages, coroutines and Invoke, driven by EngineLoop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool m_Awoken;
		internal bool m_Live;
		internal bool m_Started;
		internal List<Coroutine> m_Coroutines = new List<Coroutine>();

		/// The object became active (or the script was added to an active one): Awake once, then OnEnable if enabled.
		internal void Activate()
		{
			if (!m_Awoken)
			{
				m_Awoken = true;
				EngineLoop.AddBehaviour(this);
				AfterDeserialize();
				Messages.Call(this, "Awake");
				if (m_Destroyed || !m_GameObject.activeInHierarchy)
					return;
			}
			if (m_Enabled && !m_Live)
				Enable();
		}

		/// The serialized values are in place before Awake, as when a scene is loaded: tell the script and its
		/// serialized objects that want to know.
		void AfterDeserialize()
		{
			ISerializationCallbackReceiver self = this as ISerializationCallbackReceiver;
			if (self != null)
				self.OnAfterDeserialize();
			for (Type t = GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					ISerializationCallbackReceiver receiver = f.GetValue(this) as ISerializationCallbackReceiver;
					if (receiver != null && !(receiver is Object))
						receiver.OnAfterDeserialize();
				}
			}
		}

		void Enable()
		{
			m_Live = true;
			Messages.Call(this, "OnEnable");
			if (!m_Started)
				EngineLoop.QueueStart(this);
		}

		internal void Deactivate(bool stopCoroutines)
		{
			if (m_Live)
			{
				m_Live = false;
				Messages.Call(this, "OnDisable");
			}
			if (stopCoroutines)
				StopAllCoroutines();
		}

		internal override void OnEnabledChanged()
		{
			if (!m_Awoken || m_Destroyed || !m_GameObject.activeInHierarchy)
				return;
			if (m_Enabled && !m_Live)
				Enable();
			else if (!m_Enabled && m_Live)
				Deactivate(false);
		}

		internal override void BeforeDestroy()
		{
			Deactivate(true);
			EngineLoop.CancelInvokes(this, null);
			if (m_Awoken)
				Messages.Call(this, "OnDestroy");
			StopAllCoroutines();
		}

		internal override void ResetCopy()
		{
			base.ResetCopy();
			m_Awoken = false;
			m_Live = false;
			m_Started = false;
			m_Coroutines = new List<Coroutine>();
			RenewUnserializedObjects();
		}

		/// A copy shares no plain object with its original: a field that is not serialized (neither public nor
		/// [SerializeField]) and holds one gets the value a freshly made script starts with.
		void RenewUnserializedObjects()
		{
			object fresh = null;
			for (Type t = GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					Type ft = f.FieldType;
					if (ft.IsValueType || ft == typeof(string) || typeof(Object).IsAssignableFrom(ft) || typeof(Delegate).IsAssignableFrom(ft))
						continue;
					if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsNotSerialized && !f.IsInitOnly)
						continue;
					if (fresh == null)
						fresh = Activator.CreateInstance(GetType(), true);
					f.SetValue(this, f.GetValue(fresh));
				}
			}
		}

		public static void print(object message)
		{
			Debug.Log(message);
		}

		// ---- coroutines ----

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return StartRoutine(routine, null, false);
		}

		public Coroutine StartCoroutine(string methodName)
		{
			return StartCoroutine(methodName, null);
		}

		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo m = Messages.Find(GetType(), methodName);
			if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			object[] args = m.GetParameters().Length == 1 ? new object[] { value } : null;
			IEnumerator routine;
			try
			{
				routine = (IEnumerator)m.Invoke(this, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
				return null;
			}
			return StartRoutine(routine, methodName, false);
		}

		internal Coroutine StartRoutine(IEnumerator routine, string name, bool nested)
		{
			if (routine == null)
				throw new NullReferenceException("routine is null");
			if (m_Destroyed || ReferenceEquals(m_GameObject, null) || !m_GameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + (ReferenceEquals(m_GameObject, null) ? "" : m_GameObject.name) + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine(this, routine, name);
			c.m_Nested = nested;
			m_Coroutines.Add(c);
			EngineLoop.AddCoroutine(c);
			c.Step();
			return c;
		}

		public void StopCoroutine(IEnumerator routine)
		{
			foreach (Coroutine c in m_Coroutines.ToArray())
			{
				if (c.m_Routine == routine)
					c.Stop();
			}
		}

		public void StopCoroutine(Coroutine routine)
		{
			if (routine != null && routine.m_Owner == this)
				routine.Stop();
		}

		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine c in m_Coroutines.ToArray())
			{
				if (c.m_Name == methodName)
					c.Stop();
			}
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine c in m_Coroutines.ToArray())
				c.Stop();
		}

		// ---- Invoke ----

		public void Invoke(string methodName, float time)
		{
			EngineLoop.AddInvoke(this, methodName, time, -1f);
		}

		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			EngineLoop.AddInvoke(this, methodName, time, repeatRate);
		}

		public void CancelInvoke()
		{
			EngineLoop.CancelInvokes(this, null);
		}

		public void CancelInvoke(string methodName)
		{
			EngineLoop.CancelInvokes(this, methodName);
		}

		public bool IsInvoking()
		{
			return EngineLoop.IsInvoking(this, null);
		}

		public bool IsInvoking(string methodName)
		{
			return EngineLoop.IsInvoking(this, methodName);
		}
	}
}
