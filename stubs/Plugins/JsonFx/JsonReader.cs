// Stand-in for JsonFx.Json.JsonReader (JsonFx is outside code that is not here): the members the game calls,
// handing the work on to Newtonsoft.Json. Public fields and get/set properties are read; unknown keys are
// ignored and missing keys keep their defaults.
using System;
using System.IO;
using Newtonsoft.Json;

namespace JsonFx.Json
{
	public class JsonReader
	{
		internal static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
		{
			MissingMemberHandling = MissingMemberHandling.Ignore,
			NullValueHandling = NullValueHandling.Include,
			ObjectCreationHandling = ObjectCreationHandling.Replace,
			ContractResolver = new FieldsAndPropertiesResolver(),
		};

		readonly TextReader input;

		public JsonReader(TextReader input) { this.input = input; }

		public JsonReader(string input) : this(new StringReader(input)) { }

		public static T Deserialize<T>(string value)
		{
			return (T)Deserialize(value, typeof(T));
		}

		public static object Deserialize(string value, Type type)
		{
			if (string.IsNullOrEmpty(value)) return null;
			return JsonConvert.DeserializeObject(value, type, Settings);
		}

		public T Deserialize<T>()
		{
			return Deserialize<T>(input.ReadToEnd());
		}
	}
}
