/*
 * Finds attributes on enum members by reflecting the field whose name matches the value, and turns
 * member names into display names through LocalizedAttribute. A name without that attribute, or
 * whose Localize call returns false, is shown as the raw field name.
 */
using System;
using System.Reflection;

public static partial class EnumExtensions
{
	public static T GetAttribute<T>(this Enum value)
		where T: Attribute
	{
		Type t = value.GetType();
		// Enum.GetName gives null for a value that matches no named member, such as a combination
		// of flags. The overload below turns that into a null result.
		return GetAttribute<T>(t, Enum.GetName(t, value));
	}

	public static T GetAttribute<T>(Type enumType, string fieldName)
		where T: Attribute
	{
		FieldInfo fi = fieldName == null ? null : enumType.GetField(fieldName);
		return fi == null ? null : AttributeUtil.GetAttribute<T>(fi);
	}

	public static string GetLocalizedName(object value, Type enumType)
	{
		string s = Enum.GetName(enumType, value);
		return GetLocalizedFieldName(s, enumType);
	}

	public static string GetLocalizedFieldName(string fieldName, Type enumType)
	{
		var attr = GetAttribute<LocalizedAttribute>(enumType, fieldName);
		string localized;
		// With no attribute, or when Localize reports failure, the raw field name is returned, so
		// a null field name yields null.
		return attr != null && attr.Localize(out localized) ? localized : fieldName;
	}

	public static string[] GetLocalizedNames(Type enumType)
	{
		return GetLocalizedNames(enumType, Enum.GetNames(enumType));
	}

	/// <summary>
	/// Results keep the input order, so index i lines up with Enum.GetNames for the same type.
	/// </summary>
	static string[] GetLocalizedNames(Type enumType, string[] nonLocalized)
	{
		string[] a;
		if (nonLocalized != null)
		{
			a = new string[nonLocalized.Length];
			for (int i = 0; i < nonLocalized.Length; ++i)
				a[i] = GetLocalizedFieldName(nonLocalized[i], enumType);
		}
		else
		{
			a = new string[0];
		}
		return a;
	}
	
	public static bool[] GetFieldsHaveAttribute<T>(Type enumType)
		where T: Attribute
	{
		string[] fieldNames = Enum.GetNames(enumType);
		bool[] fieldHasAttribute = new bool[fieldNames.Length];
		// Each entry is true when the member at the same index in Enum.GetNames carries a T
		// attribute.
		for (int i = fieldNames.Length - 1; i >= 0; --i)
			fieldHasAttribute[i] = GetAttribute<T>(enumType, fieldNames[i]) != null;

		return fieldHasAttribute;
	}	
	
	public static int ToInt(this Enum value)
	{
		return (int) (IntegerEnum) (object) value;
	}
}
