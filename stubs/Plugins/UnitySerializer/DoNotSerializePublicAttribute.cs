// Stands in for Unity Serializer's [DoNotSerializePublic]: the class saves only its [SerializeThis] members.
using System;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
public class DoNotSerializePublicAttribute : Attribute
{
}
