// Part of the Unity Serializer stand-in: the untyped view of a SerializerExtensionBase<T> that the serializer calls.
using System.Collections.Generic;

namespace Serialization
{
	internal interface ISerializerExtension
	{
		IEnumerable<object> Save(object target);

		object Load(object[] data, object instance);
	}
}
