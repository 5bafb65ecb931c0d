/*
 * Turns models and send parameters into JSON text and back through Newtonsoft.Json. Public fields
 * and properties are the keys; XorInt and XorFloat travel as plain numbers, Vector3 and Quaternion
 * as objects of their x, y, z (and w) numbers. Fields marked NonSerialized (kept out of Unity's
 * serialization only) are read too, as the server's answers fill them, but never written.
 */
using System;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using UnityEngine;

public static class JSONSerializer
{
	private static readonly JsonSerializerSettings s_Settings = new JsonSerializerSettings
	{
		NullValueHandling = NullValueHandling.Ignore,
		ObjectCreationHandling = ObjectCreationHandling.Replace,
		Converters = { new XorConverter(), new VectorConverter() },
	};

	private static readonly JsonSerializerSettings s_ReadSettings = new JsonSerializerSettings
	{
		NullValueHandling = NullValueHandling.Ignore,
		ObjectCreationHandling = ObjectCreationHandling.Replace,
		Converters = { new XorConverter(), new VectorConverter() },
		ContractResolver = new NonSerializedReader(),
	};

	public static string Serialize(object value, Type type)
	{
		return JsonConvert.SerializeObject(value, type, s_Settings);
	}

	public static T Deserialize<T>(string json)
	{
		return JsonConvert.DeserializeObject<T>(json, s_ReadSettings);
	}

	/// <summary>
	/// Reads the fields marked NonSerialized, which Newtonsoft.Json would skip.
	/// </summary>
	public class NonSerializedReader : DefaultContractResolver
	{
		protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
		{
			JsonProperty property = base.CreateProperty(member, memberSerialization);
			if (member.IsDefined(typeof(NonSerializedAttribute), false))
			{
				property.Ignored = false;
			}
			return property;
		}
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

	/// <summary>
	/// Writes Vector3 and Quaternion as their components only, and reads them back from those.
	/// </summary>
	public class VectorConverter : JsonConverter
	{
		public override bool CanConvert(Type objectType)
		{
			return objectType == typeof(Vector3) || objectType == typeof(Quaternion);
		}

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			JObject obj = new JObject();
			if (value is Vector3)
			{
				Vector3 vector = (Vector3)value;
				obj["x"] = vector.x;
				obj["y"] = vector.y;
				obj["z"] = vector.z;
			}
			else
			{
				Quaternion rotation = (Quaternion)value;
				obj["x"] = rotation.x;
				obj["y"] = rotation.y;
				obj["z"] = rotation.z;
				obj["w"] = rotation.w;
			}
			obj.WriteTo(writer);
		}

		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			JObject obj = JObject.Load(reader);
			if (objectType == typeof(Vector3))
			{
				return new Vector3((float)obj["x"], (float)obj["y"], (float)obj["z"]);
			}
			return new Quaternion((float)obj["x"], (float)obj["y"], (float)obj["z"], (float)obj["w"]);
		}
	}
}
