// Stand-in for UnityEngine.GameObject: components, active state, tags, layers, find and messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		internal Transform m_Transform;
		internal bool m_ActiveSelf = true;
		internal string m_Tag = "Untagged";
		internal int m_Layer;
		internal bool m_DontDestroyOnLoad;
		internal bool m_Prefab;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, true)
		{
		}

		public GameObject(string name, params Type[] components) : this(name, true)
		{
			foreach (Type t in components)
				AddComponent(t);
		}

		internal GameObject(string name, bool withTransform)
		{
			base.name = name;
			Register(this);
			if (withTransform)
			{
				m_Transform = new Transform();
				m_Transform.m_GameObject = this;
				m_Components.Add(m_Transform);
				Register(m_Transform);
			}
		}

		public Transform transform
		{
			get { return m_Transform; }
		}

		// The old shorthand for GetComponent<Camera>().
		public Camera camera
		{
			get { return GetComponent<Camera>(); }
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public string tag
		{
			get { return m_Tag; }
			// Any string is stored, and null becomes "Untagged", unlike Unity, which throws for a
			// tag not defined in the project's tag list.
			set { m_Tag = value ?? "Untagged"; }
		}

		public bool CompareTag(string tag)
		{
			return m_Tag == tag;
		}

		public int layer
		{
			get { return m_Layer; }
			// Any int is stored, unlike Unity, which only takes a layer from 0 to 31 and logs an
			// error otherwise.
			set { m_Layer = value; }
		}

		public bool activeSelf
		{
			get { return m_ActiveSelf; }
		}

		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = m_Transform; !ReferenceEquals(t, null); t = t.m_Parent)
				{
					if (!t.m_GameObject.m_ActiveSelf)
						return false;
				}
				return true;
			}
		}

		public void SetActive(bool value)
		{
			if (m_ActiveSelf == value || m_Destroyed)
				return;
			bool was = activeInHierarchy;
			m_ActiveSelf = value;
			bool now = activeInHierarchy;
			if (was == now)
				return;
			if (now)
				ActivateTree();
			else
				DeactivateTree();
		}

		/// Awake/OnEnable for the behaviours of this object and its active children, as they become active.
		internal void ActivateTree()
		{
			if (m_Destroyed || !activeInHierarchy)
				return;
			foreach (Component c in m_Components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (!ReferenceEquals(mb, null) && !mb.m_Destroyed && activeInHierarchy)
					mb.Activate();
			}
			foreach (Transform child in m_Transform.m_Children.ToArray())
			{
				if (child.m_GameObject.m_ActiveSelf)
					child.m_GameObject.ActivateTree();
			}
		}

		/// OnDisable for the enabled behaviours of this object and its children, and stops their coroutines. A child
		/// that an OnDisable above it has just set inactive still gets its own.
		internal void DeactivateTree()
		{
			foreach (Component c in m_Components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (!ReferenceEquals(mb, null) && !mb.m_Destroyed)
					mb.Deactivate(true);
			}
			foreach (Transform child in m_Transform.m_Children.ToArray())
			{
				child.m_GameObject.DeactivateTree();
			}
		}

		internal override void DestroyNow()
		{
			if (m_Destroyed)
				return;
			List<GameObject> tree = new List<GameObject>();
			CollectTree(tree);
			if (activeInHierarchy)
				DeactivateTree();
			foreach (GameObject go in tree)
			{
				foreach (Component c in go.m_Components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (!ReferenceEquals(mb, null) && !mb.m_Destroyed)
						mb.BeforeDestroy();
				}
			}
			Transform parent = m_Transform.m_Parent;
			if (!ReferenceEquals(parent, null))
				parent.m_Children.Remove(m_Transform);
			foreach (GameObject go in tree)
			{
				foreach (Component c in go.m_Components)
					c.MarkDestroyed();
				go.m_Destroyed = true;
				Unregister(go);
			}
		}

		void CollectTree(List<GameObject> tree)
		{
			tree.Add(this);
			foreach (Transform child in m_Transform.m_Children)
				child.m_GameObject.CollectTree(tree);
		}

		// ---- components ----

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			if (typeof(Transform).IsAssignableFrom(componentType))
			{
				if (componentType != m_Transform.GetType())
					ReplaceTransform((Transform)Activator.CreateInstance(componentType, true));
				return m_Transform;
			}
			// Unity adds the components that [RequireComponent] names first.
			foreach (RequireComponent rc in componentType.GetCustomAttributes(typeof(RequireComponent), true))
			{
				foreach (Type required in rc.m_Types)
				{
					if (required != null && GetComponent(required) == null)
						AddComponent(required);
				}
			}
			Component c = (Component)Activator.CreateInstance(componentType, true);
			c.m_GameObject = this;
			m_Components.Add(c);
			Register(c);
			MonoBehaviour mb = c as MonoBehaviour;
			if (!ReferenceEquals(mb, null) && activeInHierarchy)
				mb.Activate();
			return c;
		}

		void ReplaceTransform(Transform t)
		{
			Transform old = m_Transform;
			t.m_GameObject = this;
			t.m_LocalPosition = old.m_LocalPosition;
			t.m_LocalRotation = old.m_LocalRotation;
			t.m_LocalScale = old.m_LocalScale;
			t.m_Parent = old.m_Parent;
			t.m_Children = old.m_Children;
			foreach (Transform child in t.m_Children)
				child.m_Parent = t;
			if (!ReferenceEquals(t.m_Parent, null))
				t.m_Parent.m_Children[t.m_Parent.m_Children.IndexOf(old)] = t;
			m_Components[m_Components.IndexOf(old)] = t;
			m_Transform = t;
			old.MarkDestroyed();
			Register(t);
		}

		internal static Type FindType(string typeName)
		{
			foreach (System.Reflection.Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type t = a.GetType(typeName, false);
				if (t != null)
					return t;
			}
			foreach (System.Reflection.Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try
				{
					types = a.GetTypes();
				}
				catch (System.Reflection.ReflectionTypeLoadException e)
				{
					types = e.Types;
				}
				foreach (Type t in types)
				{
					if (t != null && t.Name == typeName)
						return t;
				}
			}
			return null;
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_Components)
			{
				if (type.IsInstanceOfType(c) && !c.m_Destroyed)
					return c;
			}
			return null;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in m_Components)
			{
				if (c is T && !c.m_Destroyed)
					return (T)(object)c;
			}
			return default(T);
		}

		public Component GetComponent(string type)
		{
			foreach (Component c in m_Components)
			{
				for (Type t = c.GetType(); t != null; t = t.BaseType)
				{
					if ((t.Name == type || t.FullName == type) && !c.m_Destroyed)
						return c;
				}
			}
			return null;
		}

		public Component[] GetComponents(Type type)
		{
			List<Component> result = new List<Component>();
			foreach (Component c in m_Components)
			{
				if (type.IsInstanceOfType(c) && !c.m_Destroyed)
					result.Add(c);
			}
			return result.ToArray();
		}

		public T[] GetComponents<T>()
		{
			List<T> result = new List<T>();
			GetComponents(result);
			return result.ToArray();
		}

		public void GetComponents<T>(List<T> results)
		{
			results.Clear();
			foreach (Component c in m_Components)
			{
				if (c is T && !c.m_Destroyed)
					results.Add((T)(object)c);
			}
		}

		public Component GetComponentInChildren(Type type)
		{
			return GetComponentInChildren(type, false);
		}

		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy)
				return null;
			Component c = GetComponent(type);
			if (!ReferenceEquals(c, null))
				return c;
			foreach (Transform child in m_Transform.m_Children)
			{
				if (!includeInactive && !child.m_GameObject.m_ActiveSelf)
					continue;
				c = child.m_GameObject.GetComponentInChildren(type, includeInactive);
				if (!ReferenceEquals(c, null))
					return c;
			}
			return null;
		}

		public T GetComponentInChildren<T>()
		{
			return GetComponentInChildren<T>(false);
		}

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			return (T)(object)GetComponentInChildren(typeof(T), includeInactive);
		}

		public Component[] GetComponentsInChildren(Type type)
		{
			return GetComponentsInChildren(type, false);
		}

		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			List<Component> result = new List<Component>();
			CollectInChildren(type, includeInactive, result);
			return result.ToArray();
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> result = new List<T>();
			GetComponentsInChildren(includeInactive, result);
			return result.ToArray();
		}

		public void GetComponentsInChildren<T>(List<T> results)
		{
			GetComponentsInChildren(false, results);
		}

		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
		{
			List<Component> found = new List<Component>();
			CollectInChildren(typeof(T), includeInactive, found);
			results.Clear();
			foreach (Component c in found)
				results.Add((T)(object)c);
		}

		void CollectInChildren(Type type, bool includeInactive, List<Component> result)
		{
			if (!includeInactive && !activeInHierarchy)
				return;
			foreach (Component c in m_Components)
			{
				if (type.IsInstanceOfType(c) && !c.m_Destroyed)
					result.Add(c);
			}
			foreach (Transform child in m_Transform.m_Children)
			{
				if (includeInactive || child.m_GameObject.m_ActiveSelf)
					child.m_GameObject.CollectInChildren(type, includeInactive, result);
			}
		}

		public Component GetComponentInParent(Type type)
		{
			for (Transform t = m_Transform; !ReferenceEquals(t, null); t = t.m_Parent)
			{
				if (!t.m_GameObject.activeInHierarchy)
					continue;
				Component c = t.m_GameObject.GetComponent(type);
				if (!ReferenceEquals(c, null))
					return c;
			}
			return null;
		}

		public T GetComponentInParent<T>()
		{
			return (T)(object)GetComponentInParent(typeof(T));
		}

		public Component[] GetComponentsInParent(Type type)
		{
			return GetComponentsInParent(type, false);
		}

		public Component[] GetComponentsInParent(Type type, bool includeInactive)
		{
			List<Component> result = new List<Component>();
			for (Transform t = m_Transform; !ReferenceEquals(t, null); t = t.m_Parent)
			{
				if (includeInactive || t.m_GameObject.activeInHierarchy)
					result.AddRange(t.m_GameObject.GetComponents(type));
			}
			return result.ToArray();
		}

		public T[] GetComponentsInParent<T>()
		{
			return GetComponentsInParent<T>(false);
		}

		public T[] GetComponentsInParent<T>(bool includeInactive)
		{
			Component[] found = GetComponentsInParent(typeof(T), includeInactive);
			T[] result = new T[found.Length];
			for (int i = 0; i < found.Length; i++)
				result[i] = (T)(object)found[i];
			return result;
		}

		// ---- messages ----

		public void SendMessage(string methodName)
		{
			SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, object value)
		{
			SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			SendMessage(methodName, null, options);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!Deliver(methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public void BroadcastMessage(string methodName)
		{
			BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void BroadcastMessage(string methodName, object parameter)
		{
			BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver);
		}

		public void BroadcastMessage(string methodName, SendMessageOptions options)
		{
			BroadcastMessage(methodName, null, options);
		}

		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			List<GameObject> tree = new List<GameObject>();
			CollectTree(tree);
			bool received = false;
			foreach (GameObject go in tree)
			{
				if (!go.m_Destroyed && go.activeInHierarchy)
					received |= go.Deliver(methodName, parameter);
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}

		public void SendMessageUpwards(string methodName)
		{
			SendMessageUpwards(methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void SendMessageUpwards(string methodName, object value)
		{
			SendMessageUpwards(methodName, value, SendMessageOptions.RequireReceiver);
		}

		public void SendMessageUpwards(string methodName, SendMessageOptions options)
		{
			SendMessageUpwards(methodName, null, options);
		}

		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			for (Transform t = m_Transform; !ReferenceEquals(t, null); t = t.m_Parent)
				received |= t.m_GameObject.Deliver(methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessageUpwards " + methodName + " has no receiver!");
		}

		bool Deliver(string methodName, object value)
		{
			bool received = false;
			if (!activeInHierarchy)
				return false;
			foreach (Component c in m_Components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (!ReferenceEquals(mb, null) && !mb.m_Destroyed)
					received |= Messages.Send(mb, methodName, value);
			}
			return received;
		}

		// ---- find ----

		public static GameObject Find(string name)
		{
			if (string.IsNullOrEmpty(name))
				return null;
			bool fromRoot = name[0] == '/';
			string path = fromRoot ? name.Substring(1) : name;
			int slash = path.IndexOf('/');
			string first = slash < 0 ? path : path.Substring(0, slash);
			foreach (Object o in LiveObjects())
			{
				GameObject go = o as GameObject;
				if (ReferenceEquals(go, null) || go.name != first || !go.activeInHierarchy)
					continue;
				if (fromRoot && !ReferenceEquals(go.m_Transform.m_Parent, null))
					continue;
				if (slash < 0)
					return go;
				Transform found = go.m_Transform.Find(path.Substring(slash + 1));
				if (!ReferenceEquals(found, null) && found.m_GameObject.activeInHierarchy)
					return found.m_GameObject;
			}
			return null;
		}

		public static GameObject FindWithTag(string tag)
		{
			return FindGameObjectWithTag(tag);
		}

		public static GameObject FindGameObjectWithTag(string tag)
		{
			// A tag that no active object carries gives null here, while Unity throws when the tag
			// itself is not defined.
			foreach (Object o in LiveObjects())
			{
				GameObject go = o as GameObject;
				if (!ReferenceEquals(go, null) && go.m_Tag == tag && go.activeInHierarchy)
					return go;
			}
			return null;
		}

		// The shape's renderer and collider; no mesh asset exists here, so the MeshFilter stays empty.
		public static GameObject CreatePrimitive(PrimitiveType type)
		{
			GameObject go = new GameObject(type.ToString());
			go.AddComponent<MeshFilter>();
			go.AddComponent<MeshRenderer>();
			// Any type not named below gets no collider in this stub, while Unity gives a Plane or
			// a Quad a MeshCollider.
			switch (type)
			{
				case PrimitiveType.Sphere:
					go.AddComponent<SphereCollider>();
					break;
				case PrimitiveType.Capsule:
				case PrimitiveType.Cylinder:
					go.AddComponent<CapsuleCollider>();
					break;
				case PrimitiveType.Cube:
					go.AddComponent<BoxCollider>();
					break;
			}
			return go;
		}
	}
}
