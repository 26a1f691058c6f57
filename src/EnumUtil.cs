/*
 * Converts between enum values and their Description text, falling back to the member name when a
 * member has no Description.
 */
using System;
using System.ComponentModel;
using System.Reflection;

public class EnumUtil
{
	public static string stringValueOf(Enum value)
	{
		FieldInfo fi = value.GetType().GetField(value.ToString());
		DescriptionAttribute[] attributes = (DescriptionAttribute[])fi.GetCustomAttributes(typeof(DescriptionAttribute), false);
		if (attributes.Length > 0)
			return attributes[0].Description;
		else
			return value.ToString();
	}

	public static object enumValueOf(string value, Type enumType)
	{
		string[] names = Enum.GetNames(enumType);
		foreach (string name in names)
		{
			// A member that has a Description matches only that text: Foo described as "foo"
			// matches "foo" but not "Foo". If no member matches, this throws.
			if (stringValueOf((Enum)Enum.Parse(enumType, name)).Equals(value))
			{
				return Enum.Parse(enumType, name);
			}
		}
		throw new ArgumentException("The string is not a description or value of the specified enum.");
	}
}
