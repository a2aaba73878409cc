// Part of the engine stand-in: finds and calls script messages (Awake, Update, SendMessage targets...) by name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Messages
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		static readonly Dictionary<Type, Dictionary<string, MethodInfo>> s_Cache = new Dictionary<Type, Dictionary<string, MethodInfo>>();

		/// The most derived method of that name with no parameter, or else with one.
		internal static MethodInfo Find(Type type, string name)
		{
			Dictionary<string, MethodInfo> table;
			if (!s_Cache.TryGetValue(type, out table))
			{
				table = new Dictionary<string, MethodInfo>();
				s_Cache[type] = table;
			}
			MethodInfo found;
			if (table.TryGetValue(name, out found))
				return found;
			MethodInfo withArg = null;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(Object); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(Flags))
				{
					if (m.Name != name || m.IsGenericMethodDefinition)
						continue;
					int count = m.GetParameters().Length;
					if (count == 0 && found == null)
						found = m;
					else if (count == 1 && withArg == null)
						withArg = m;
				}
				if (found != null)
					break;
			}
			found = found ?? withArg;
			table[name] = found;
			return found;
		}

		/// Calls a message with no argument; starts it as a coroutine if it returns one. False if there is none.
		internal static bool Call(Object target, string name)
		{
			MethodInfo m = Find(target.GetType(), name);
			if (m == null || m.GetParameters().Length != 0)
				return false;
			Invoke(target, m, null);
			return true;
		}

		/// SendMessage: calls the named method with the value when it takes one.
		internal static bool Send(Object target, string name, object value)
		{
			MethodInfo m = Find(target.GetType(), name);
			if (m == null)
				return false;
			ParameterInfo[] ps = m.GetParameters();
			object[] args = null;
			if (ps.Length == 1)
			{
				Type pt = ps[0].ParameterType;
				args = new object[] { value == null && pt.IsValueType ? Activator.CreateInstance(pt) : value };
			}
			Invoke(target, m, args);
			return true;
		}

		internal static object Invoke(Object target, MethodInfo m, object[] args)
		{
			object result;
			try
			{
				result = m.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
				return null;
			}
			catch (ArgumentException e)
			{
				Debug.LogException(e);
				return null;
			}
			IEnumerator routine = result as IEnumerator;
			MonoBehaviour mb = target as MonoBehaviour;
			if (routine != null && !ReferenceEquals(mb, null) && !mb.m_Destroyed)
				mb.StartCoroutine(routine);
			return result;
		}
	}
}
