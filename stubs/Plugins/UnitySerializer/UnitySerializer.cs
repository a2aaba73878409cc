// Stands in for Unity Serializer's UnitySerializer: turns an object graph into bytes and back, references and cycles kept.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace Serialization
{
	public static class UnitySerializer
	{
		const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		static readonly object s_Lock = new object();
		static Dictionary<Type, ISerializerExtension> s_Extensions;
		static readonly Dictionary<Type, Dictionary<string, MemberInfo>> s_Members = new Dictionary<Type, Dictionary<string, MemberInfo>>();

		public static byte[] Serialize(object item)
		{
			using (MemoryStream stream = new MemoryStream())
			{
				using (BinaryWriter writer = new BinaryWriter(stream))
				{
					new GraphWriter(writer).Write(item);
				}
				return stream.ToArray();
			}
		}

		public static object Deserialize(byte[] data)
		{
			bool wasDeserializing = LevelSerializer.IsDeserializing;
			LevelSerializer.IsDeserializing = true;
			try
			{
				using (BinaryReader reader = new BinaryReader(new MemoryStream(data)))
				{
					return new GraphReader(reader).Read();
				}
			}
			finally
			{
				LevelSerializer.IsDeserializing = wasDeserializing;
			}
		}

		public static T Deserialize<T>(byte[] data)
		{
			return (T)Deserialize(data);
		}

		// The game's [Serializer(typeof(T))] classes, found once over the loaded assemblies.
		internal static ISerializerExtension GetExtension(Type type)
		{
			lock (s_Lock)
			{
				if (s_Extensions == null)
				{
					s_Extensions = new Dictionary<Type, ISerializerExtension>();
					foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
					{
						Type[] types;
						try
						{
							types = assembly.GetTypes();
						}
						catch (ReflectionTypeLoadException e)
						{
							types = e.Types;
						}
						foreach (Type t in types)
						{
							if (t == null || t.IsAbstract || !typeof(ISerializerExtension).IsAssignableFrom(t))
							{
								continue;
							}
							foreach (SerializerAttribute attribute in t.GetCustomAttributes(typeof(SerializerAttribute), false))
							{
								s_Extensions[attribute.SerializesType] = (ISerializerExtension)Activator.CreateInstance(t, true);
							}
						}
					}
				}
				ISerializerExtension extension;
				s_Extensions.TryGetValue(type, out extension);
				return extension;
			}
		}

		// Structs keep all their fields. Classes keep public fields and get+set properties (unless
		// [DoNotSerializePublic]) and every [SerializeThis] member, base classes included.
		internal static Dictionary<string, MemberInfo> GetMembers(Type type)
		{
			lock (s_Lock)
			{
				Dictionary<string, MemberInfo> members;
				if (s_Members.TryGetValue(type, out members))
				{
					return members;
				}
				members = new Dictionary<string, MemberInfo>();
				bool publicToo = !type.IsDefined(typeof(DoNotSerializePublicAttribute), true);
				for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
				{
					foreach (FieldInfo field in t.GetFields(Declared))
					{
						// Unity Serializer's [DoNotSerialize] is not read here, so a public member
						// carrying it is still saved, unlike the library, which leaves such a
						// member out.
						bool keep = type.IsValueType || field.IsDefined(typeof(SerializeThisAttribute), true)
							|| (publicToo && field.IsPublic && !field.IsNotSerialized);
						if (keep && !typeof(Delegate).IsAssignableFrom(field.FieldType) && !members.ContainsKey(field.Name))
						{
							members.Add(field.Name, field);
						}
					}
					if (type.IsValueType)
					{
						continue;
					}
					foreach (PropertyInfo property in t.GetProperties(Declared))
					{
						if (property.GetIndexParameters().Length > 0 || !property.CanRead || !property.CanWrite)
						{
							continue;
						}
						bool keep = property.IsDefined(typeof(SerializeThisAttribute), true)
							|| (publicToo && property.GetGetMethod() != null && property.GetSetMethod() != null);
						if (keep && !typeof(Delegate).IsAssignableFrom(property.PropertyType) && !members.ContainsKey(property.Name))
						{
							members.Add(property.Name, property);
						}
					}
				}
				s_Members.Add(type, members);
				return members;
			}
		}

		// The Add of a collection that is neither a list nor a dictionary (HashSet<T> and the like).
		internal static MethodInfo GetCollectionAdd(Type type)
		{
			foreach (Type face in type.GetInterfaces())
			{
				if (face.IsGenericType && face.GetGenericTypeDefinition() == typeof(ICollection<>))
				{
					return face.GetMethod("Add");
				}
			}
			return null;
		}

		internal static object CreateInstance(Type type)
		{
			if (type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
			{
				return Activator.CreateInstance(type, true);
			}
			return System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
		}
	}
}
