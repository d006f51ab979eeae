namespace JsonFx.Json
{
	/// <summary>
	/// Interface to mark types that are also able to self-serialize
	/// to JSON.
	/// </summary>
	public interface IJsonSerializable
	{
		#region IJsonSerializable Methods

		/// <summary>
		/// Reads data from the JsonReader.
		/// </summary>
		/// <param name="reader"></param>
		void ReadJson(JsonReader reader);

		/// <summary>
		/// Writes data to the JsonWriter.
		/// </summary>
		/// <param name="writer"></param>
		void WriteJson(JsonWriter writer);

		#endregion
	}
}
