namespace JsonFx.Json
{
	/// <summary>
	/// Defines an interface for an object which can find matching DataWriters.
	/// </summary>
	public interface IDataWriterProvider
	{
		#region Properties

		/// <summary>
		/// Gets the default DataWriter provided by this object.
		/// </summary>
		IDataWriter DefaultDataWriter
		{
			// Getter only; gives a writer without any extension, accept header or content-type
			// header, unlike the two Find overloads.
			get;
		}

		#endregion Properties

		#region Methods


		/// <summary>
		/// Returns a matching data writer.
		/// </summary>
		/// <param name="extension"></param>
		/// <returns></returns>
		IDataWriter Find(string extension);

		/// <summary>
		/// Returns a matching data writer.
		/// </summary>
		/// <param name="acceptHeader"></param>
		/// <param name="contentTypeHeader"></param>
		/// <returns></returns>
		IDataWriter Find(string acceptHeader, string contentTypeHeader);

		#endregion Methods
	}
}
