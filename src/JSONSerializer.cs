/*
 * Turns models and send parameters into JSON text and back through Newtonsoft.Json. Public fields
 * and properties are the keys; XorInt and XorFloat travel as plain numbers.
 */
using System;
using Newtonsoft.Json;

public static class JSONSerializer
{
	private static readonly JsonSerializerSettings s_Settings = new JsonSerializerSettings
	{
		NullValueHandling = NullValueHandling.Ignore,
		ObjectCreationHandling = ObjectCreationHandling.Replace,
		Converters = { new XorConverter() },
	};

	public static string Serialize(object value, Type type)
	{
		return JsonConvert.SerializeObject(value, type, s_Settings);
	}

	public static T Deserialize<T>(string json)
	{
		return JsonConvert.DeserializeObject<T>(json, s_Settings);
	}

	/// <summary>
	/// Writes XorInt and XorFloat as the numbers they hold and reads them back from numbers.
	/// </summary>
	public class XorConverter : JsonConverter
	{
		public override bool CanConvert(Type objectType)
		{
			return objectType == typeof(XorInt) || objectType == typeof(XorFloat);
		}

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			if (value is XorInt)
			{
				writer.WriteValue(((XorInt)value).value);
			}
			else
			{
				writer.WriteValue(((XorFloat)value).value);
			}
		}

		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			double number = Convert.ToDouble(reader.Value, System.Globalization.CultureInfo.InvariantCulture);
			if (objectType == typeof(XorInt))
			{
				return (XorInt)(int)number;
			}
			return (XorFloat)(float)number;
		}
	}
}
