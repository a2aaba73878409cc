// Stand-in for UnityEngine.RPC: marks a method that the old networking may call remotely.
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
	public class RPC : Attribute
	{
	}
}
