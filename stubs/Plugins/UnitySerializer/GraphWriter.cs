// Part of the Unity Serializer stand-in: writes one object graph as tagged records, each object once.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace Serialization
{
	internal sealed class GraphWriter
	{
		internal const byte Null = 0;
		internal const byte Reference = 1;
		internal const byte Value = 2;

		readonly BinaryWriter m_Out;
		readonly Dictionary<object, int> m_Objects = new Dictionary<object, int>(ReferenceEqualityComparer.Instance);
		readonly Dictionary<Type, int> m_Types = new Dictionary<Type, int>();

		public GraphWriter(BinaryWriter output)
		{
			m_Out = output;
		}

		public void Write(object value)
		{
			// Engine objects, delegates and types live outside the saved data: they are saved as null.
			if (value == null || value is UnityEngine.Object || value is Delegate || value is Type || value is Pointer)
			{
				m_Out.Write(Null);
				return;
			}
			Type type = value.GetType();
			int id;
			if (!type.IsValueType && !(value is string))
			{
				if (m_Objects.TryGetValue(value, out id))
				{
					m_Out.Write(Reference);
					m_Out.Write(id);
					return;
				}
				m_Objects.Add(value, m_Objects.Count);
			}
			m_Out.Write(Value);
			WriteType(type);

			if (type.IsEnum)
			{
				WritePrimitive(Convert.ChangeType(value, Enum.GetUnderlyingType(type)));
			}
			else if (type.IsPrimitive || value is string || value is decimal || value is DateTime)
			{
				WritePrimitive(value);
			}
			else if (value is Array)
			{
				Array array = (Array)value;
				if (array.Rank != 1)
				{
					throw new NotSupportedException("UnitySerializer: arrays of rank " + array.Rank);
				}
				m_Out.Write(array.Length);
				foreach (object item in array)
				{
					Write(item);
				}
			}
			else if (value is IDictionary)
			{
				IDictionary dictionary = (IDictionary)value;
				m_Out.Write(dictionary.Count);
				foreach (DictionaryEntry entry in dictionary)
				{
					Write(entry.Key);
					Write(entry.Value);
				}
			}
			else if (value is IList)
			{
				IList list = (IList)value;
				m_Out.Write(list.Count);
				foreach (object item in list)
				{
					Write(item);
				}
			}
			else if (UnitySerializer.GetCollectionAdd(type) != null)
			{
				List<object> items = new List<object>();
				foreach (object item in (IEnumerable)value)
				{
					items.Add(item);
				}
				m_Out.Write(items.Count);
				foreach (object item in items)
				{
					Write(item);
				}
			}
			else
			{
				ISerializerExtension extension = UnitySerializer.GetExtension(type);
				if (extension != null)
				{
					List<object> data = new List<object>(extension.Save(value) ?? new object[0]);
					m_Out.Write(data.Count);
					foreach (object item in data)
					{
						Write(item);
					}
					return;
				}
				Dictionary<string, MemberInfo> members = UnitySerializer.GetMembers(type);
				m_Out.Write(members.Count);
				foreach (KeyValuePair<string, MemberInfo> member in members)
				{
					m_Out.Write(member.Key);
					FieldInfo field = member.Value as FieldInfo;
					Write(field != null ? field.GetValue(value) : ((PropertyInfo)member.Value).GetValue(value, null));
				}
			}
		}

		void WriteType(Type type)
		{
			int index;
			if (m_Types.TryGetValue(type, out index))
			{
				m_Out.Write(index);
				return;
			}
			index = m_Types.Count;
			m_Types.Add(type, index);
			m_Out.Write(index);
			m_Out.Write(type.AssemblyQualifiedName);
		}

		void WritePrimitive(object value)
		{
			switch (Type.GetTypeCode(value.GetType()))
			{
				case TypeCode.Boolean: m_Out.Write((bool)value); break;
				case TypeCode.Char: m_Out.Write((ushort)(char)value); break;
				case TypeCode.SByte: m_Out.Write((sbyte)value); break;
				case TypeCode.Byte: m_Out.Write((byte)value); break;
				case TypeCode.Int16: m_Out.Write((short)value); break;
				case TypeCode.UInt16: m_Out.Write((ushort)value); break;
				case TypeCode.Int32: m_Out.Write((int)value); break;
				case TypeCode.UInt32: m_Out.Write((uint)value); break;
				case TypeCode.Int64: m_Out.Write((long)value); break;
				case TypeCode.UInt64: m_Out.Write((ulong)value); break;
				case TypeCode.Single: m_Out.Write((float)value); break;
				case TypeCode.Double: m_Out.Write((double)value); break;
				case TypeCode.Decimal: m_Out.Write((decimal)value); break;
				case TypeCode.DateTime: m_Out.Write(((DateTime)value).ToBinary()); break;
				case TypeCode.String: m_Out.Write((string)value); break;
				default: throw new NotSupportedException("UnitySerializer: " + value.GetType());
			}
		}
	}
}
