/*
 * Inspector property attributes: one carries an enum type for display, the other marks flag enums.
 */
using UnityEngine;

public class DisplayAsEnumAttribute : PropertyAttribute
{
	private System.Type _enumType;
	public DisplayAsEnumAttribute(System.Type type)
	{
		_enumType = type;
	}

	public System.Type EnumType { get { return _enumType; } }
}

public class EnumFlagsAttribute : PropertyAttribute { public EnumFlagsAttribute() { } }
