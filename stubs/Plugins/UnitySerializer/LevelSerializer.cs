// Stands in for Unity Serializer's LevelSerializer: the save owner's name, the deserializing flag, the pause hooks, and the level's state (the [SerializeThis] members of its scripts) saved to a string and put back.
using System;
using System.Collections.Generic;
using System.Reflection;
using Serialization;
using UnityEngine;

public static class LevelSerializer
{
	const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

	public static Action PauseGame;
	public static Action ResumeGame;

	public static string PlayerName = string.Empty;

	public static bool IsDeserializing { get; internal set; }

	/// <summary>
	/// The [SerializeThis] members of every script in the scene that has some, by the script's place
	/// in the hierarchy.
	/// </summary>
	public static string SerializeLevel()
	{
		Dictionary<string, Dictionary<string, object>> level = new Dictionary<string, Dictionary<string, object>>();
		foreach (MonoBehaviour script in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>())
		{
			List<MemberInfo> members = GetSavedMembers(script.GetType());
			if (members.Count == 0)
			{
				continue;
			}
			Dictionary<string, object> values = new Dictionary<string, object>();
			foreach (MemberInfo member in members)
			{
				values[member.Name] = member is FieldInfo ? ((FieldInfo)member).GetValue(script) : ((PropertyInfo)member).GetValue(script, null);
			}
			level[GetKey(script)] = values;
		}
		return Convert.ToBase64String(UnitySerializer.Serialize(level));
	}

	/// <summary>
	/// Puts saved values back into the scripts found at the same places, tells each one with
	/// OnDeserialized, then raises LevelLoader.OnLoadComplete.
	/// </summary>
	public static void LoadNow(string data)
	{
		Dictionary<string, Dictionary<string, object>> level = UnitySerializer.Deserialize<Dictionary<string, Dictionary<string, object>>>(Convert.FromBase64String(data));
		List<MonoBehaviour> restored = new List<MonoBehaviour>();
		bool wasDeserializing = IsDeserializing;
		IsDeserializing = true;
		try
		{
			foreach (MonoBehaviour script in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>())
			{
				Dictionary<string, object> values;
				if (!level.TryGetValue(GetKey(script), out values))
				{
					continue;
				}
				foreach (MemberInfo member in GetSavedMembers(script.GetType()))
				{
					object value;
					if (values.TryGetValue(member.Name, out value))
					{
						if (member is FieldInfo)
						{
							((FieldInfo)member).SetValue(script, value);
						}
						else
						{
							((PropertyInfo)member).SetValue(script, value, null);
						}
					}
				}
				restored.Add(script);
			}
			foreach (MonoBehaviour script in restored)
			{
				MethodInfo onDeserialized = FindMethod(script.GetType(), "OnDeserialized");
				if (onDeserialized != null)
				{
					onDeserialized.Invoke(script, null);
				}
			}
		}
		finally
		{
			IsDeserializing = wasDeserializing;
		}
		LevelLoader.RaiseLoadComplete();
	}

	static List<MemberInfo> GetSavedMembers(Type type)
	{
		List<MemberInfo> members = new List<MemberInfo>();
		for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
		{
			foreach (FieldInfo field in t.GetFields(Declared))
			{
				if (field.IsDefined(typeof(SerializeThisAttribute), true))
				{
					members.Add(field);
				}
			}
			foreach (PropertyInfo property in t.GetProperties(Declared))
			{
				if (property.CanRead && property.CanWrite && property.IsDefined(typeof(SerializeThisAttribute), true))
				{
					members.Add(property);
				}
			}
		}
		return members;
	}

	static MethodInfo FindMethod(Type type, string name)
	{
		for (Type t = type; t != null; t = t.BaseType)
		{
			MethodInfo method = t.GetMethod(name, Declared, null, Type.EmptyTypes, null);
			if (method != null)
			{
				return method;
			}
		}
		return null;
	}

	// "Root[0]/Child[2]|Door#0": names and sibling places from the root, then the script's type and
	// its place among the scripts of that type on its object.
	static string GetKey(MonoBehaviour script)
	{
		string path = string.Empty;
		for (Transform t = script.transform; t != null; t = t.parent)
		{
			path = t.name + "[" + GetSiblingIndex(t) + "]" + (path.Length > 0 ? "/" + path : string.Empty);
		}
		Component[] sameType = script.GetComponents(script.GetType());
		return path + "|" + script.GetType().FullName + "#" + Array.IndexOf(sameType, script);
	}

	static int GetSiblingIndex(Transform t)
	{
		if (t.parent == null)
		{
			return 0;
		}
		for (int i = 0; i < t.parent.childCount; i++)
		{
			if (t.parent.GetChild(i) == t)
			{
				return i;
			}
		}
		return 0;
	}
}
