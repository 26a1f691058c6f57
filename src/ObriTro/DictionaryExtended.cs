using System;
using System.Collections.Generic;
using System.Globalization;

namespace ObriTro
{
	/// <summary>
	/// Typed reads from a JSON-style dictionary. Numbers are converted to the asked type (the JSON
	/// reader gives int, long or double); a missing key or a null value gives default(T).
	/// </summary>
	public class DictionaryExtended
	{
		private Dictionary<string, object> m_dict;

		public DictionaryExtended(Dictionary<string, object> dict)
		{
			m_dict = dict;
		}

		public T Get<T>(string key)
		{
			object value;
			if (m_dict == null || key == null || !m_dict.TryGetValue(key, out value) || value == null)
			{
				return default(T);
			}
			if (value is T)
			{
				return (T)value;
			}
			Type type = typeof(T);
			if (type.IsEnum)
			{
				return (T)Enum.ToObject(type, Convert.ToInt64(value, CultureInfo.InvariantCulture));
			}
			if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(type))
			{
				return (T)Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
			}
			return default(T);
		}
	}
}
