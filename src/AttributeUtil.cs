/*
 * Returns the first custom attribute of type T, or of a type derived from it, declared directly on
 * the provider; inherited attributes are not searched, and the result is null when none is found.
 */
using System;
using System.Reflection;

public static class AttributeUtil
{
	public static T GetAttribute<T>(ICustomAttributeProvider provider)
		where T: Attribute
	{
		object[]	a = provider.GetCustomAttributes(false);
		T			r = null;
		
		for (int i = 0; i < a.Length; ++i)
		{
			r = a[i] as T;	
			if (r != null) break;
		}
		
		return r;
	}
}
