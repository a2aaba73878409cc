// Stands in for Unity Serializer's SerializerExtensionBase<T>: saves a T as a list of values and rebuilds it from them.
using System.Collections.Generic;
using Serialization;

public abstract class SerializerExtensionBase<T> : ISerializerExtension
{
	public abstract IEnumerable<object> Save(T target);

	public abstract object Load(object[] data, object instance);

	IEnumerable<object> ISerializerExtension.Save(object target)
	{
		return Save((T)target);
	}
}
