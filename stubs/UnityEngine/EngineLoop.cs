// Part of the engine stand-in (not a Unity type): runs the player loop's frames over every live object; hosts and tests drive it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class EngineLoop
	{
		sealed class Invocation
		{
			internal MonoBehaviour m_Owner;
			internal string m_Method;
			internal float m_Due;
			internal float m_Repeat;
			internal int m_Frame;
			internal bool m_Cancelled;
		}

		internal static int s_Frame;
		internal static int s_Phase;
		static float s_FixedTime;
		static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		static readonly List<MonoBehaviour> s_StartQueue = new List<MonoBehaviour>();
		static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		static readonly List<Invocation> s_Invokes = new List<Invocation>();
		static readonly List<Object> s_PendingDestroy = new List<Object>();
		static readonly List<Func<bool>> s_Steps = new List<Func<bool>>();

		/// One frame: Start of new scripts, FixedUpdate steps, Update, Invokes and coroutines due, the animators, LateUpdate,
		/// end-of-frame coroutines, then the destroys that have come due.
		public static void RunFrame(float deltaTime)
		{
			s_Frame++;
			Time.Tick(deltaTime);
			RunSteps();
			RunStarts();
			RunFixedSteps();
			RunStarts();
			RunPhase("Update");
			RunInvokes();
			s_Phase++;
			foreach (Coroutine c in s_Coroutines.ToArray())
			{
				if (c.IsDueAfterUpdate(s_Frame, Time.time))
					c.Step();
			}
			RunAnimators();
			RunPhase("LateUpdate");
			s_Phase++;
			foreach (Coroutine c in s_Coroutines.ToArray())
			{
				if (!c.m_Done && c.m_Wait == Coroutine.Wait.EndOfFrame && c.m_YieldPhase < s_Phase)
					c.Step();
			}
			RunDestroys();
			s_Behaviours.RemoveAll(b => b.m_Destroyed);
			s_Coroutines.RemoveAll(c => c.m_Done);
			s_Invokes.RemoveAll(i => i.m_Cancelled);
		}

		/// Sends a message (e.g. OnApplicationQuit, OnApplicationPause with a bool) to every script on an active object.
		public static void SendToAll(string methodName, object value)
		{
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
			{
				if (!mb.m_Destroyed && mb.m_GameObject.activeInHierarchy)
					Messages.Send(mb, methodName, value);
			}
		}

		internal static readonly Dictionary<string, Object> s_Resources = new Dictionary<string, Object>();

		/// A prefab built in code: an inactive object that no scene load unloads; its copies are active.
		public static GameObject NewPrefab(string name)
		{
			GameObject go = new GameObject(name);
			go.SetActive(false);
			go.m_Prefab = true;
			go.m_DontDestroyOnLoad = true;
			return go;
		}

		/// An asset built in code that Resources.Load finds under the path, as a Resources folder would hold it.
		public static void AddResource(string path, Object asset)
		{
			s_Resources[path] = asset;
		}

		/// Destroys every object at once and sets the clock back to zero (between tests).
		public static void Reset()
		{
			for (int pass = 0; pass < 4; pass++)
			{
				List<Object> live = Object.LiveObjects();
				if (live.Count == 0)
					break;
				foreach (Object o in live)
				{
					if (o.m_Destroyed)
						continue;
					Component c = o as Component;
					GameObject go = o as GameObject;
					if (!ReferenceEquals(c, null) && !ReferenceEquals(c.m_GameObject, null))
						go = c.m_GameObject;
					if (!ReferenceEquals(go, null))
						go.transform.root.gameObject.DestroyNow();
					else
						o.DestroyNow();
				}
			}
			Object.ClearRegistry();
			s_Resources.Clear();
			s_Behaviours.Clear();
			s_StartQueue.Clear();
			s_Coroutines.Clear();
			s_Invokes.Clear();
			s_PendingDestroy.Clear();
			s_Steps.Clear();
			SceneManagement.SceneManager.Reset();
			s_Frame = 0;
			s_Phase = 0;
			s_FixedTime = 0f;
			Time.Reset();
		}

		internal static void AddBehaviour(MonoBehaviour mb)
		{
			s_Behaviours.Add(mb);
		}

		internal static void QueueStart(MonoBehaviour mb)
		{
			s_StartQueue.Add(mb);
		}

		/// Work spread over frames (level loads): the step runs at the start of each frame until it returns true.
		internal static void AddStep(Func<bool> step)
		{
			s_Steps.Add(step);
		}

		static void RunSteps()
		{
			foreach (Func<bool> step in s_Steps.ToArray())
			{
				if (step())
					s_Steps.Remove(step);
			}
		}

		internal static void AddCoroutine(Coroutine c)
		{
			s_Coroutines.Add(c);
		}

		static void RunStarts()
		{
			while (s_StartQueue.Count > 0)
			{
				MonoBehaviour[] batch = s_StartQueue.ToArray();
				s_StartQueue.Clear();
				foreach (MonoBehaviour mb in batch)
				{
					if (mb.m_Started || !mb.m_Live || mb.m_Destroyed)
						continue;
					mb.m_Started = true;
					Messages.Call(mb, "Start");
				}
			}
		}

		static void RunPhase(string message)
		{
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
			{
				if (mb.m_Started && mb.m_Live && !mb.m_Destroyed)
					Messages.Call(mb, message);
			}
		}

		/// The animators' pass: the scripts beside an enabled Animator get OnAnimatorMove.
		static void RunAnimators()
		{
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
			{
				if (mb.m_Started && mb.m_Live && !mb.m_Destroyed)
				{
					Animator animator = mb.GetComponent<Animator>();
					if (animator != null && animator.isActiveAndEnabled)
						Messages.Call(mb, "OnAnimatorMove");
				}
			}
		}

		static void RunFixedSteps()
		{
			float step = Time.fixedDeltaTime;
			float now = Time.time;
			int maxSteps = Math.Max(1, (int)Math.Ceiling(Time.maximumDeltaTime / step));
			for (int i = 0; i < maxSteps && s_FixedTime + step <= now; i++)
			{
				s_FixedTime += step;
				Time.SetFixed(s_FixedTime);
				Time.inFixedTimeStep = true;
				try
				{
					RunPhase("FixedUpdate");
				}
				finally
				{
					Time.inFixedTimeStep = false;
				}
			}
			if (s_FixedTime + step <= now)
				s_FixedTime = now;
		}

		// ---- Invoke ----

		internal static void AddInvoke(MonoBehaviour owner, string methodName, float time, float repeatRate)
		{
			Invocation i = new Invocation();
			i.m_Owner = owner;
			i.m_Method = methodName;
			i.m_Due = Time.time + time;
			i.m_Repeat = repeatRate;
			i.m_Frame = s_Frame;
			s_Invokes.Add(i);
		}

		internal static void CancelInvokes(MonoBehaviour owner, string methodName)
		{
			foreach (Invocation i in s_Invokes)
			{
				if (i.m_Owner == owner && (methodName == null || i.m_Method == methodName))
					i.m_Cancelled = true;
			}
		}

		internal static bool IsInvoking(MonoBehaviour owner, string methodName)
		{
			foreach (Invocation i in s_Invokes)
			{
				if (!i.m_Cancelled && i.m_Owner == owner && (methodName == null || i.m_Method == methodName))
					return true;
			}
			return false;
		}

		static void RunInvokes()
		{
			float now = Time.time;
			foreach (Invocation i in s_Invokes.ToArray())
			{
				if (i.m_Cancelled || i.m_Frame >= s_Frame || now < i.m_Due)
					continue;
				if (i.m_Owner.m_Destroyed)
				{
					i.m_Cancelled = true;
					continue;
				}
				if (i.m_Repeat < 0f)
					i.m_Cancelled = true;
				else
					i.m_Due = i.m_Repeat > 0f ? i.m_Due + i.m_Repeat : now;
				if (!Messages.Call(i.m_Owner, i.m_Method))
					Debug.LogError("Trying to Invoke method: " + i.m_Owner.GetType().Name + "." + i.m_Method + " couldn't be called.");
			}
		}

		// ---- deferred destroy ----

		internal static void ScheduleDestroy(Object obj, float t)
		{
			float at = Time.time + Math.Max(0f, t);
			if (obj.m_DestroyAt >= 0f && obj.m_DestroyAt <= at)
				return;
			if (obj.m_DestroyAt < 0f)
				s_PendingDestroy.Add(obj);
			obj.m_DestroyAt = at;
		}

		static void RunDestroys()
		{
			float now = Time.time;
			for (int pass = 0; pass < 8; pass++)
			{
				HashSet<Object> due = new HashSet<Object>(ReferenceEqualityComparer.Instance);
				foreach (Object o in s_PendingDestroy)
				{
					if (o.m_Destroyed || now >= o.m_DestroyAt)
						due.Add(o);
				}
				if (due.Count == 0)
					return;
				s_PendingDestroy.RemoveAll(o => due.Contains(o));
				foreach (Object o in due)
				{
					o.m_DestroyAt = -1f;
					if (!o.m_Destroyed)
						o.DestroyNow();
				}
			}
		}
	}
}
