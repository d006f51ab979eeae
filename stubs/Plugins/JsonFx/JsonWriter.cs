// Stand-in for JsonFx.Json.JsonWriter (JsonFx is outside code that is not here): the members the game calls,
// handing the work on to Newtonsoft.Json. Writes public fields and get/set properties, nulls included.
using System.IO;
using System.Reflection;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace JsonFx.Json
{
	public class JsonWriter
	{
		readonly TextWriter output;

		public JsonWriter(TextWriter output) { this.output = output; }

		public JsonWriter(StringBuilder output) : this(new StringWriter(output)) { }

		public static string Serialize(object value)
		{
			return JsonConvert.SerializeObject(value, JsonReader.Settings);
		}

		public void Write(object value)
		{
			output.Write(Serialize(value));
			output.Flush();
		}
	}

	// JsonFx's rule: public instance fields and properties with both a getter and a setter.
	class FieldsAndPropertiesResolver : DefaultContractResolver
	{
		protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
		{
			JsonProperty property = base.CreateProperty(member, memberSerialization);
			PropertyInfo info = member as PropertyInfo;
			if (info != null && (info.GetSetMethod() == null || info.GetGetMethod() == null))
			{
				property.Ignored = true;
			}
			return property;
		}
	}
}
