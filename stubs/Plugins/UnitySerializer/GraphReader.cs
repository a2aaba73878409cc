// Part of the Unity Serializer stand-in: reads back a graph that GraphWriter wrote, rebuilding shared references.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace Serialization
{
	internal sealed class GraphReader
	{
		readonly BinaryReader m_In;
		readonly List<object> m_Objects = new List<object>();
		readonly List<Type> m_Types = new List<Type>();

		public GraphReader(BinaryReader input)
		{
			m_In = input;
		}

		public object Read()
		{
			byte kind = m_In.ReadByte();
			if (kind == GraphWriter.Null)
			{
				return null;
			}
			if (kind == GraphWriter.Reference)
			{
				return m_Objects[m_In.ReadInt32()];
			}
			if (kind != GraphWriter.Value)
			{
				throw new InvalidDataException("UnitySerializer: bad record " + kind);
			}
			Type type = ReadType();
			if (type.IsEnum)
			{
				return Enum.ToObject(type, ReadPrimitive(Enum.GetUnderlyingType(type)));
			}
			if (type.IsPrimitive || type == typeof(string) || type == typeof(decimal) || type == typeof(DateTime))
			{
				return ReadPrimitive(type);
			}
			int id = -1;
			if (!type.IsValueType)
			{
				id = m_Objects.Count;
				m_Objects.Add(null);
			}
			if (type.IsArray)
			{
				Array array = Array.CreateInstance(type.GetElementType(), m_In.ReadInt32());
				m_Objects[id] = array;
				for (int i = 0; i < array.Length; i++)
				{
					array.SetValue(Read(), i);
				}
				return array;
			}
			if (typeof(IDictionary).IsAssignableFrom(type))
			{
				IDictionary dictionary = (IDictionary)UnitySerializer.CreateInstance(type);
				m_Objects[id] = dictionary;
				int count = m_In.ReadInt32();
				for (int i = 0; i < count; i++)
				{
					object key = Read();
					dictionary.Add(key, Read());
				}
				return dictionary;
			}
			if (typeof(IList).IsAssignableFrom(type))
			{
				IList list = (IList)UnitySerializer.CreateInstance(type);
				m_Objects[id] = list;
				int count = m_In.ReadInt32();
				for (int i = 0; i < count; i++)
				{
					list.Add(Read());
				}
				return list;
			}
			MethodInfo add = UnitySerializer.GetCollectionAdd(type);
			if (add != null)
			{
				object collection = UnitySerializer.CreateInstance(type);
				m_Objects[id] = collection;
				int count = m_In.ReadInt32();
				for (int i = 0; i < count; i++)
				{
					add.Invoke(collection, new object[] { Read() });
				}
				return collection;
			}
			ISerializerExtension extension = UnitySerializer.GetExtension(type);
			if (extension != null)
			{
				object[] data = new object[m_In.ReadInt32()];
				for (int i = 0; i < data.Length; i++)
				{
					data[i] = Read();
				}
				object loaded = extension.Load(data, null);
				if (id >= 0)
				{
					m_Objects[id] = loaded;
				}
				return loaded;
			}
			object instance = UnitySerializer.CreateInstance(type);
			if (id >= 0)
			{
				m_Objects[id] = instance;
			}
			Dictionary<string, MemberInfo> members = UnitySerializer.GetMembers(type);
			int memberCount = m_In.ReadInt32();
			for (int i = 0; i < memberCount; i++)
			{
				string name = m_In.ReadString();
				object value = Read();
				MemberInfo member;
				if (members.TryGetValue(name, out member))
				{
					FieldInfo field = member as FieldInfo;
					if (field != null)
					{
						field.SetValue(instance, value);
					}
					else
					{
						((PropertyInfo)member).SetValue(instance, value, null);
					}
				}
			}
			return instance;
		}

		Type ReadType()
		{
			int index = m_In.ReadInt32();
			if (index < m_Types.Count)
			{
				return m_Types[index];
			}
			string name = m_In.ReadString();
			Type type = Type.GetType(name, FindAssembly, null, false);
			if (type == null)
			{
				throw new InvalidDataException("UnitySerializer: unknown type " + name);
			}
			m_Types.Add(type);
			return type;
		}

		// Matches by simple name first, so data written by another build of the same assembly still loads.
		static Assembly FindAssembly(AssemblyName name)
		{
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				if (assembly.GetName().Name == name.Name)
				{
					return assembly;
				}
			}
			return Assembly.Load(name);
		}

		object ReadPrimitive(Type type)
		{
			switch (Type.GetTypeCode(type))
			{
				case TypeCode.Boolean: return m_In.ReadBoolean();
				case TypeCode.Char: return (char)m_In.ReadUInt16();
				case TypeCode.SByte: return m_In.ReadSByte();
				case TypeCode.Byte: return m_In.ReadByte();
				case TypeCode.Int16: return m_In.ReadInt16();
				case TypeCode.UInt16: return m_In.ReadUInt16();
				case TypeCode.Int32: return m_In.ReadInt32();
				case TypeCode.UInt32: return m_In.ReadUInt32();
				case TypeCode.Int64: return m_In.ReadInt64();
				case TypeCode.UInt64: return m_In.ReadUInt64();
				case TypeCode.Single: return m_In.ReadSingle();
				case TypeCode.Double: return m_In.ReadDouble();
				case TypeCode.Decimal: return m_In.ReadDecimal();
				case TypeCode.DateTime: return DateTime.FromBinary(m_In.ReadInt64());
				case TypeCode.String: return m_In.ReadString();
				default: throw new InvalidDataException("UnitySerializer: " + type);
			}
		}
	}
}
