// Stands in for Unity Serializer's [SerializeThis]: a member, private too, that the serializer saves.
using System;

[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
public class SerializeThisAttribute : Attribute
{
}
