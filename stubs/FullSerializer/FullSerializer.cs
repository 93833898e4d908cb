// Stands in for the FullSerializer plug-in: parses JSON text and fills an object's public and [SerializeField]
// fields from it, Unity's AnimationCurve and Keyframe included. The JSON work is handed on to Newtonsoft.Json.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using UnityEngine;

namespace FullSerializer
{
	/// <summary>A parsed JSON value.</summary>
	public class fsData
	{
		internal readonly JToken Token;

		internal fsData(JToken token) { Token = token; }

		/// <summary>The members of a JSON object by name.</summary>
		public Dictionary<string, fsData> AsDictionary { get { return ((JObject)Token).Properties().ToDictionary(p => p.Name, p => new fsData(p.Value)); } }
	}

	public static class fsJsonParser
	{
		/// <summary>Throws on text that is not JSON.</summary>
		public static fsData Parse(string input) { return new fsData(JSONObject.Read(input)); }
	}

	public struct fsResult
	{
		private readonly string error;

		internal fsResult(string error) { this.error = error; }

		public void AssertSuccess()
		{
			if (error != null) throw new Exception(error);
		}
	}

	public class fsSerializer
	{
		private static readonly JsonSerializer Json = JsonSerializer.Create(new JsonSerializerSettings
		{
			ContractResolver = new FieldResolver(),
			ObjectCreationHandling = ObjectCreationHandling.Replace,
			Converters = { new CurveConverter() }
		});

		/// <summary>
		/// Makes a new storageType object (its constructor and field initialisers run, Unity's AddComponent does
		/// not) and fills it from the data; fields the data leaves out keep their initial values.
		/// </summary>
		public fsResult TryDeserialize(fsData data, Type storageType, ref object result)
		{
			try
			{
				result = data.Token.ToObject(storageType, Json);
				return new fsResult(null);
			}
			catch (Exception e)
			{
				return new fsResult(e.Message);
			}
		}

		/// <summary>Fields only, as Unity serialises them: public ones and those marked [SerializeField].</summary>
		private class FieldResolver : DefaultContractResolver
		{
			protected override List<MemberInfo> GetSerializableMembers(Type type)
			{
				return type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
					.Where(f => f.IsPublic || f.IsDefined(typeof(SerializeField), false)).Cast<MemberInfo>().ToList();
			}

			protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
			{
				var property = base.CreateProperty(member, memberSerialization);
				property.Readable = property.Writable = true;
				return property;
			}
		}

		/// <summary>AnimationCurve as {"keys": [...]}, Keyframe as {"time", "value", "inTangent", "outTangent"}.</summary>
		private class CurveConverter : JsonConverter
		{
			public override bool CanWrite { get { return false; } }

			public override bool CanConvert(Type type) { return type == typeof(AnimationCurve) || type == typeof(Keyframe); }

			public override object ReadJson(JsonReader reader, Type type, object existing, JsonSerializer serializer)
			{
				if (reader.TokenType == JsonToken.Null) return null;
				var o = JObject.Load(reader);
				if (type == typeof(AnimationCurve)) return new AnimationCurve(o["keys"].ToObject<Keyframe[]>(serializer));
				return new Keyframe((float)o["time"], (float)o["value"], (float?)o["inTangent"] ?? 0f, (float?)o["outTangent"] ?? 0f);
			}

			public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) { throw new NotSupportedException(); }
		}
	}
}
