// Replacement for the JsonFx.Json library, handing on to Newtonsoft.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace JsonFx.Json
{
	public static class JsonReader
	{
		static readonly JsonSerializerSettings s_settings = new JsonSerializerSettings {
			DateParseHandling = DateParseHandling.None,
			FloatParseHandling = FloatParseHandling.Double,
			Converters = { new PlainConverter() }
		};

		public static T Deserialize<T>(string value)
		{
			return JsonConvert.DeserializeObject<T>(value, s_settings);
		}

		public static object Deserialize(string value, Type type)
		{
			return JsonConvert.DeserializeObject(value, type, s_settings);
		}
	}

	public static class JsonWriter
	{
		public static string Serialize(object value)
		{
			return JsonConvert.SerializeObject(value);
		}
	}

	// Untyped values become Dictionary<string, object>, object[], int/long, double, string, bool or
	// null; plain classes are filled member by member, names matched exactly.
	sealed class PlainConverter : JsonConverter
	{
		public override bool CanWrite { get { return false; } }

		public override bool CanConvert(Type type)
		{
			return type == typeof(object) || (type.IsClass && type != typeof(string)
				&& !typeof(IEnumerable).IsAssignableFrom(type) && !typeof(Delegate).IsAssignableFrom(type));
		}

		public override object ReadJson(Newtonsoft.Json.JsonReader reader, Type type, object existing, JsonSerializer serializer)
		{
			JToken token = JToken.Load(reader);
			if (type == typeof(object))
				return Untyped(token);
			if (token.Type == JTokenType.Null)
				return null;
			object target = Activator.CreateInstance(type, true);
			foreach (JProperty p in ((JObject)token).Properties()) {
				FieldInfo field = type.GetField(p.Name, BindingFlags.Public | BindingFlags.Instance);
				PropertyInfo property = type.GetProperty(p.Name, BindingFlags.Public | BindingFlags.Instance);
				if (field != null && !field.IsInitOnly)
					field.SetValue(target, p.Value.ToObject(field.FieldType, serializer));
				else if (property != null && property.GetSetMethod() != null && property.GetIndexParameters().Length == 0)
					property.SetValue(target, p.Value.ToObject(property.PropertyType, serializer));
			}
			return target;
		}

		public override void WriteJson(Newtonsoft.Json.JsonWriter writer, object value, JsonSerializer serializer)
		{
			throw new NotSupportedException();
		}

		static object Untyped(JToken token)
		{
			switch (token.Type) {
			case JTokenType.Object:
				Dictionary<string, object> dict = new Dictionary<string, object>();
				foreach (JProperty p in ((JObject)token).Properties())
					dict[p.Name] = Untyped(p.Value);
				return dict;
			case JTokenType.Array:
				return token.Select(Untyped).ToArray();
			case JTokenType.Integer:
				object v = ((JValue)token).Value;
				if (v is BigInteger)
					return (double)(BigInteger)v;
				long l = Convert.ToInt64(v);
				return l >= int.MinValue && l <= int.MaxValue ? (object)(int)l : l;
			case JTokenType.Null:
			case JTokenType.Undefined:
				return null;
			default:
				return ((JValue)token).Value;
			}
		}
	}
}
