using System;
using System.Reflection;

/// <summary>
/// Marks a string field whose text is localized in place by LocalizeStrings.
/// </summary>
public abstract class BaseLocalizedAttribute : Attribute
{
	/// <summary>
	/// Gives the localized text for the field's current value.
	/// </summary>
	protected abstract string Localize(string fieldValue);

	/// <summary>
	/// Replaces every marked string field of T, private ones included, with its localized text.
	/// Empty fields are left as they are.
	/// </summary>
	public static void LocalizeStrings<T>(T objectToLocalize)
	{
		FieldInfo[] fields = typeof(T).GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
		for (int i = 0; i < fields.Length; i++)
		{
			BaseLocalizedAttribute attribute = AttributeUtil.GetAttribute<BaseLocalizedAttribute>(fields[i]);
			if (attribute != null && fields[i].FieldType == typeof(string))
			{
				string value = (string)fields[i].GetValue(objectToLocalize);
				if (!string.IsNullOrEmpty(value))
				{
					fields[i].SetValue(objectToLocalize, attribute.Localize(value));
				}
			}
		}
	}
}
