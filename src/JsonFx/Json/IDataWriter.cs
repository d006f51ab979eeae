using System.IO;
using System.Text;

namespace JsonFx.Json
{
	/// <summary>
	/// Defines an interface for an object which can serialize data.
	/// </summary>
	public interface IDataWriter
	{
		#region Properties

		/// <summary>
		/// Gets the ContentType encoding for which this data writer applies.
		/// </summary>
		Encoding ContentEncoding
		{
			// Getter only; the encoding pairs with ContentType when output is turned into bytes.
			get;
		}

		/// <summary>
		/// Gets the MIME content-type for which this data writer applies.
		/// </summary>
		string ContentType
		{
			// The MIME type is kept apart from ContentEncoding.
			get;
		}

		/// <summary>
		/// Gets the recommended file extension for output data formatted by this data writer.
		/// </summary>
		string FileExtension
		{
			// The same kind of extension string that IDataWriterProvider.Find(extension) takes.
			get;
		}

		#endregion Properties

		#region Methods

		/// <summary>
		/// Serializes an object.
		/// </summary>
		/// <param name="output"></param>
		/// <param name="data"></param>
		void Serialize(TextWriter output, object data);

		#endregion Methods
	}
}
