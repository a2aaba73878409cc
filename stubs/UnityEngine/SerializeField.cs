// Stand-in for UnityEngine.SerializeField: marks a private field as saved and shown in the inspector.
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}
}
