using System.IO;

namespace JsonFx.Json
{
	/// <summary>
	/// Defines an interface for an object which is to be able to deserialize data.
	/// </summary>
	public interface IDataReader
	{
		#region Properties

		/// <summary>
		/// Gets the MIME content-type to which this data reader applies.
		/// </summary>
		string ContentType
		{
			// Getter only; implementations expose the MIME type but callers cannot set it.
			get;
		}
		
		#endregion Properties

		#region Methods
		
		/// <summary>
		/// Deserializes an object.
		/// </summary>
		/// <param name="input"></param>
		/// <param name="data"></param>
		/// <returns></returns>
		object Deserialize(TextReader input, System.Type data);
		
		#endregion Methods
	}
}
