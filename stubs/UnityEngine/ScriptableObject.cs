// Stand-in for UnityEngine.ScriptableObject: a data object made with CreateInstance; gets Awake/OnEnable, OnDisable/OnDestroy.
using System;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject
		{
			return (T)CreateInstance(typeof(T));
		}

		public static ScriptableObject CreateInstance(Type type)
		{
			ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
			so.Init();
			return so;
		}

		public static ScriptableObject CreateInstance(string className)
		{
			Type type = GameObject.FindType(className);
			if (type == null || !typeof(ScriptableObject).IsAssignableFrom(type))
			{
				Debug.LogError("Instance of " + className + " couldn't be created because there is no script with that name.");
				return null;
			}
			return CreateInstance(type);
		}

		internal void Init()
		{
			Register(this);
			Messages.Call(this, "Awake");
			if (!m_Destroyed)
				Messages.Call(this, "OnEnable");
		}

		internal override void DestroyNow()
		{
			if (m_Destroyed)
				return;
			if (m_Registered)
			{
				Messages.Call(this, "OnDisable");
				Messages.Call(this, "OnDestroy");
			}
			base.DestroyNow();
		}
	}
}
