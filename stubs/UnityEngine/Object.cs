// Stand-in for UnityEngine.Object: identity, destroyed-as-null, Destroy, Instantiate (copy), find, live registry.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int s_NextInstanceID;
		static readonly List<Object> s_Live = new List<Object>();
		static int s_DeadInList;

		int m_InstanceID;
		string m_Name = "";
		internal bool m_Destroyed;
		internal bool m_Registered;
		internal float m_DestroyAt = -1f;

		public Object()
		{
			m_InstanceID = ++s_NextInstanceID;
		}

		public virtual string name
		{
			get { return m_Name; }
			set { m_Name = value; }
		}

		public HideFlags hideFlags { get; set; }

		public int GetInstanceID()
		{
			return m_InstanceID;
		}

		public override string ToString()
		{
			return m_Destroyed ? "null" : name + " (" + GetType().FullName + ")";
		}

		public override bool Equals(object other)
		{
			if (other != null && !(other is Object))
				return false;
			return this == (other as Object);
		}

		public override int GetHashCode()
		{
			return m_InstanceID;
		}

		public static implicit operator bool(Object exists)
		{
			return !ReferenceEquals(exists, null) && !exists.m_Destroyed;
		}

		public static bool operator ==(Object x, Object y)
		{
			bool xNull = ReferenceEquals(x, null) || x.m_Destroyed;
			bool yNull = ReferenceEquals(y, null) || y.m_Destroyed;
			if (xNull || yNull)
				return xNull && yNull;
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y)
		{
			return !(x == y);
		}

		// ---- registry ----

		internal static void Register(Object obj)
		{
			if (obj.m_Registered)
				return;
			obj.m_Registered = true;
			s_Live.Add(obj);
		}

		internal static void Unregister(Object obj)
		{
			if (!obj.m_Registered)
				return;
			obj.m_Registered = false;
			if (++s_DeadInList > 64 && s_DeadInList > s_Live.Count / 2)
				Compact();
		}

		static void Compact()
		{
			s_Live.RemoveAll(o => !o.m_Registered);
			s_DeadInList = 0;
		}

		/// A snapshot of every live object, in creation order.
		internal static List<Object> LiveObjects()
		{
			List<Object> result = new List<Object>(s_Live.Count);
			foreach (Object o in s_Live)
			{
				if (o.m_Registered && !o.m_Destroyed)
					result.Add(o);
			}
			return result;
		}

		internal static void ClearRegistry()
		{
			s_Live.Clear();
			s_DeadInList = 0;
		}

		// ---- destroy ----

		public static void Destroy(Object obj)
		{
			Destroy(obj, 0f);
		}

		public static void Destroy(Object obj, float t)
		{
			if (ReferenceEquals(obj, null) || obj.m_Destroyed)
				return;
			EngineLoop.ScheduleDestroy(obj, t);
		}

		public static void DestroyImmediate(Object obj)
		{
			DestroyImmediate(obj, false);
		}

		/// <summary>
		/// This stub ignores allowDestroyingAssets and destroys whatever it is given, unlike Unity,
		/// which refuses to destroy an asset unless that flag is true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
		{
			if (ReferenceEquals(obj, null) || obj.m_Destroyed)
				return;
			obj.DestroyNow();
		}

		public static void DestroyObject(Object obj)
		{
			Destroy(obj, 0f);
		}

		public static void DestroyObject(Object obj, float t)
		{
			Destroy(obj, t);
		}

		internal virtual void DestroyNow()
		{
			m_Destroyed = true;
			Unregister(this);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			Component c = target as Component;
			if (!ReferenceEquals(c, null))
				go = c.gameObject;
			if (!ReferenceEquals(go, null))
				go.transform.root.gameObject.m_DontDestroyOnLoad = true;
		}

		// ---- find ----

		internal static bool IsFindable(Object o)
		{
			if (o.m_Destroyed)
				return false;
			GameObject go = o as GameObject;
			if (!ReferenceEquals(go, null))
				return go.activeInHierarchy;
			Component c = o as Component;
			if (!ReferenceEquals(c, null))
				return !ReferenceEquals(c.m_GameObject, null) && c.m_GameObject.activeInHierarchy;
			return true;
		}

		public static Object FindObjectOfType(Type type)
		{
			foreach (Object o in s_Live)
			{
				if (o.m_Registered && type.IsInstanceOfType(o) && IsFindable(o))
					return o;
			}
			return null;
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return (T)FindObjectOfType(typeof(T));
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> result = new List<Object>();
			foreach (Object o in s_Live)
			{
				if (o.m_Registered && type.IsInstanceOfType(o) && IsFindable(o))
					result.Add(o);
			}
			// As in Unity, the array's element type is the type asked for, so callers may cast it.
			Object[] found = (Object[])Array.CreateInstance(type, result.Count);
			result.CopyTo(found);
			return found;
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<T> result = new List<T>();
			foreach (Object o in s_Live)
			{
				T t = o as T;
				if (o.m_Registered && !ReferenceEquals(t, null) && IsFindable(o))
					result.Add(t);
			}
			return result.ToArray();
		}

		// ---- instantiate ----

		public static Object Instantiate(Object original)
		{
			return CloneObject(original, false, Vector3.zero, Quaternion.identity);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return CloneObject(original, true, position, rotation);
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Instantiate((Object)original);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return (T)Instantiate((Object)original, position, rotation);
		}

		static Object CloneObject(Object original, bool placed, Vector3 position, Quaternion rotation)
		{
			if (ReferenceEquals(original, null) || original.m_Destroyed)
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject sourceGo = original as GameObject;
			Component sourceComp = original as Component;
			if (!ReferenceEquals(sourceComp, null))
				sourceGo = sourceComp.gameObject;
			if (ReferenceEquals(sourceGo, null))
			{
				Object copy = (Object)original.MemberwiseClone();
				copy.ResetCopy();
				copy.name = original.name + "(Clone)";
				Dictionary<Object, Object> none = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
				CopyFields(copy, none);
				ScriptableObject so = copy as ScriptableObject;
				if (!ReferenceEquals(so, null))
					so.Init();
				return copy;
			}

			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			List<Component> clones = new List<Component>();
			GameObject rootClone = CloneHierarchy(sourceGo, map, clones);
			if (sourceGo.m_Prefab)
				rootClone.m_ActiveSelf = true;
			rootClone.name = sourceGo.name + "(Clone)";
			foreach (Component c in clones)
				CopyFields(c, map);

			Transform t = rootClone.transform;
			if (placed)
			{
				t.position = position;
				t.rotation = rotation;
			}
			else
			{
				t.localPosition = sourceGo.transform.position;
				t.localRotation = sourceGo.transform.rotation;
			}
			if (rootClone.activeInHierarchy)
				rootClone.ActivateTree();
			return ReferenceEquals(sourceComp, null) ? (Object)rootClone : map[sourceComp];
		}

		static GameObject CloneHierarchy(GameObject source, Dictionary<Object, Object> map, List<Component> clones)
		{
			GameObject go = new GameObject(source.name, false);
			go.m_ActiveSelf = source.m_ActiveSelf;
			go.m_Tag = source.m_Tag;
			go.m_Layer = source.m_Layer;
			go.hideFlags = source.hideFlags;
			map[source] = go;
			foreach (Component c in source.m_Components)
			{
				if (c.m_Destroyed)
					continue;
				Component copy = (Component)c.MemberwiseClone();
				copy.ResetCopy();
				copy.m_GameObject = go;
				go.m_Components.Add(copy);
				Register(copy);
				map[c] = copy;
				clones.Add(copy);
				Transform tc = copy as Transform;
				if (!ReferenceEquals(tc, null))
				{
					tc.m_Parent = null;
					tc.m_Children = new List<Transform>();
					go.m_Transform = tc;
				}
			}
			foreach (Transform child in source.transform.m_Children)
			{
				if (child.m_Destroyed)
					continue;
				GameObject childCopy = CloneHierarchy(child.gameObject, map, clones);
				childCopy.m_Transform.m_Parent = go.m_Transform;
				go.m_Transform.m_Children.Add(childCopy.m_Transform);
			}
			return go;
		}

		/// Called on a member-wise copy: gives it its own identity and engine state.
		internal virtual void ResetCopy()
		{
			m_InstanceID = ++s_NextInstanceID;
			m_Destroyed = false;
			m_Registered = false;
			m_DestroyAt = -1f;
		}

		static readonly Dictionary<Type, FieldInfo[]> s_CopyFields = new Dictionary<Type, FieldInfo[]>();

		static FieldInfo[] GetCopyFields(Type type)
		{
			FieldInfo[] fields;
			if (s_CopyFields.TryGetValue(type, out fields))
				return fields;
			List<FieldInfo> list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
			{
				if (t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)
					|| t == typeof(Transform) || t == typeof(ScriptableObject))
					continue;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					Type ft = f.FieldType;
					if (f.IsInitOnly || ft.IsPrimitive || ft.IsEnum || ft == typeof(string) || ft.IsPointer)
						continue;
					if (ft.IsValueType && (!IsCopiedClass(ft) || GetCopyFields(ft).Length == 0))
						continue;
					list.Add(f);
				}
			}
			fields = list.ToArray();
			s_CopyFields[type] = fields;
			return fields;
		}

		static bool IsCopiedClass(Type type)
		{
			return type.IsSerializable && !type.IsPrimitive && !type.IsEnum && type != typeof(string)
				&& (type.Namespace == null || !type.Namespace.StartsWith("System")) && !typeof(Delegate).IsAssignableFrom(type);
		}

		/// Gives the copy its own arrays, lists and serializable objects, with references into the copied hierarchy remapped.
		static void CopyFields(object target, Dictionary<Object, Object> map)
		{
			CopyFields(target, map, 0);
		}

		static void CopyFields(object target, Dictionary<Object, Object> map, int depth)
		{
			foreach (FieldInfo f in GetCopyFields(target.GetType()))
			{
				object value = f.GetValue(target);
				if (value == null)
					continue;
				object copy = CopyValue(value, map, depth);
				if (!ReferenceEquals(copy, value))
					f.SetValue(target, copy);
			}
		}

		static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
		{
			if (value == null)
				return null;
			Object o = value as Object;
			if (!ReferenceEquals(o, null))
			{
				Object mapped;
				return map.TryGetValue(o, out mapped) ? mapped : value;
			}
			// Deeper than 8 levels of nesting, this stub leaves a nested array, list or object
			// shared between the copy and the original, unlike Unity's Instantiate, which gives
			// the copy new nested serialized objects of its own.
			if (depth > 8)
				return value;
			Type type = value.GetType();
			Array array = value as Array;
			if (array != null)
			{
				if (array.Rank != 1 || type.GetElementType().IsPrimitive)
					return array.Clone();
				Array a = (Array)array.Clone();
				for (int i = 0; i < a.Length; i++)
					a.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
				return a;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList source = (IList)value;
				IList list = (IList)Activator.CreateInstance(type, source.Count);
				foreach (object item in source)
					list.Add(CopyValue(item, map, depth + 1));
				return list;
			}
			if (IsCopiedClass(type) && GetCopyFields(type).Length > 0)
			{
				object copy = CloneMembers(value);
				CopyFields(copy, map, depth + 1);
				return copy;
			}
			return value;
		}

		static readonly MethodInfo s_MemberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

		static object CloneMembers(object value)
		{
			return s_MemberwiseClone.Invoke(value, null);
		}
	}
}
