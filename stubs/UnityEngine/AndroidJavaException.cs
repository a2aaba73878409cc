// Stand-in for UnityEngine.AndroidJavaException: an exception thrown on the Java side.
using System;

namespace UnityEngine
{
	public sealed class AndroidJavaException : Exception
	{
		public AndroidJavaException(string message) : base(message)
		{
		}
	}
}
