// Stands in for Unity Serializer's [Serializer(typeof(T))]: marks a SerializerExtensionBase<T> subclass as the saver of T.
using System;

namespace Serialization
{
	[AttributeUsage(AttributeTargets.Class)]
	public class SerializerAttribute : Attribute
	{
		public Type SerializesType { get; private set; }

		public SerializerAttribute(Type serializesType)
		{
			SerializesType = serializesType;
		}
	}
}
